using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// A solution file (*.*sln) in Visual Studio's format: each line
	/// Project("{type}") = "Name", "relative\path", "{id}" names one project, relative to the
	/// solution's folder.
	/// </summary>
	public class SolutionInfo
	{
		//--------------------------------------------------------------------------
		static readonly Regex ProjectLine = new Regex("^Project\\(\"[^\"]*\"\\)\\s*=\\s*\"[^\"]*\"\\s*,\\s*\"([^\"]*)\"");
		//--------------------------------------------------------------------------
		public string FullPath { get; set; }
		//--------------------------------------------------------------------------
		/// <summary>
		/// The projects that the solution lists; entries that are no file, such as solution
		/// folders, are left out.
		/// </summary>
		public List<ProjectInfo> Projects
		{
			get
			{
				var folder = Path.GetDirectoryName(FullPath);
				return File.ReadLines(FullPath)
					.Select(line => ProjectLine.Match(line))
					.Where(match => match.Success)
					.Select(match => Path.GetFullPath(Path.Combine(folder, match.Groups[1].Value)))
					.Where(File.Exists)
					.Select(path => new ProjectInfo { FullPath = path })
					.ToList();
			}
		}
		//--------------------------------------------------------------------------
		/// <summary>
		/// The files of all the solution's projects.
		/// </summary>
		public List<FileInfo> FilesInProjects => Projects.SelectMany(project => project.Files).ToList();
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
