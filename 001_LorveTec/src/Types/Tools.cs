using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using LorveTec.ViewModels;
using Newtonsoft.Json;

namespace LorveTec.Types
{
	//==================================================================================
	public static class Tools
	{
		//--------------------------------------------------------------------------
		static readonly string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SOLMEREN Toolbox", "Settings.json");
		//--------------------------------------------------------------------------
		/// <summary>
		/// The settings that LoadSettings filled; ShowDiffOfFiles takes its tools from them.
		/// </summary>
		static SettingsViewModel Settings;
		//--------------------------------------------------------------------------
		public static bool IsDirectory(string path) => Directory.Exists(path);
		//--------------------------------------------------------------------------
		public static void SaveSettings(SettingsViewModel settings)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
			File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(settings, Formatting.Indented));
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Fills the given settings from the settings file; false when the file is missing or
		/// cannot be read.
		/// </summary>
		public static bool LoadSettings(SettingsViewModel settings)
		{
			Settings = settings;
			try
			{
				JsonConvert.PopulateObject(File.ReadAllText(SettingsFile), settings);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				return false;
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Adds the file to the project file as a &lt;file&gt; element holding its path relative to
		/// the project's folder.
		/// </summary>
		public static void AddFileToProject(string file, string project)
		{
			var document = XDocument.Load(project);
			document.Root.Add(new XElement("file", Path.GetRelativePath(Path.GetDirectoryName(project), file)));
			document.Save(project);
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// Starts the diff or merge tool of the settings: the three-file one when New is set, else
		/// the two-file one. The command line's placeholders are filled by position, each quoted:
		/// {0} Old, {1} Custom, {2} New.
		/// </summary>
		public static void ShowDiffOfFiles(FileDiffInfo files, bool merge)
		{
			string app;
			string commandLine;
			if (files.New != null)
			{
				app = merge ? Settings.ThreeFileMergeApp : Settings.ThreeFileDiffApp;
				commandLine = merge ? Settings.ThreeFileMergeCmdLine : Settings.ThreeFileDiffCmdLine;
			}
			else
			{
				app = merge ? Settings.TwoFileMergeApp : Settings.TwoFileDiffApp;
				commandLine = merge ? Settings.TwoFileMergeCmdLine : Settings.TwoFileDiffCmdLine;
			}
			var arguments = string.Format(commandLine, Quote(files.Old), Quote(files.Custom), Quote(files.New));
			Process.Start(new ProcessStartInfo(app, arguments));
		}
		//--------------------------------------------------------------------------
		static string Quote(FileInfo file) => "\"" + file?.FullName + "\"";
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
