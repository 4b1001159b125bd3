using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Interactivity.InteractionRequest;

namespace LorveTec.Types
{
	//==================================================================================
	/// <summary>
	/// Finds the files whose previous and new versions differ: for each custom file, the file at
	/// the same relative path under the previous and under the new folder.
	/// </summary>
	public class FolderDiff : ExtendedBaseInfo
	{
		//--------------------------------------------------------------------------
		public List<FileDiffInfo> Files { get; } = new List<FileDiffInfo>();
		//--------------------------------------------------------------------------
		public event EventHandler Finished;
		//--------------------------------------------------------------------------
		/// <summary>
		/// Returns at once and compares on a worker thread; Files is filled, a Notification
		/// with the count raised and Finished raised when the comparison ends or is canceled.
		/// Without a solution every file under customFolder is compared, with one the files
		/// that its projects list.
		/// </summary>
		public async void DiffFiles(string customFolder, string previousFolder, string newFolder, SolutionInfo solution)
		{
			Files.Clear();
			WaitForProcess.Cancel = false;
			WaitForProcess.Progress = 0;
			WaitForProcess.Message = "Comparing files";
			WaitForProcess.CanBeCanceled = true;
			WaitForProcess.InProgress = true;

			// Created on the calling thread, so reports reach WaitForProcess on that thread.
			var progress = new Progress<ProgressReport>(report =>
			{
				WaitForProcess.Progress = report.Progress;
				WaitForProcess.Message = report.Message;
			});

			// ForceYielding: even when the worker is already done, the rest runs later on the calling
			// thread, so callers that attach Finished after this call still get it.
			var found = await Task.Run(() => CompareFiles(customFolder, previousFolder, newFolder, solution, progress))
				.ConfigureAwait(ConfigureAwaitOptions.ContinueOnCapturedContext | ConfigureAwaitOptions.ForceYielding);
			Files.AddRange(found);

			WaitForProcess.InProgress = false;
			WaitForProcess.CanBeCanceled = false;
			Notify.Raise(new Notification { Title = "Comparison finished", Content = Files.Count + " changed files found" });
			Finished?.Invoke(this, EventArgs.Empty);
		}
		//--------------------------------------------------------------------------
		List<FileDiffInfo> CompareFiles(string customFolder, string previousFolder, string newFolder, SolutionInfo solution, IProgress<ProgressReport> progress)
		{
			var customFiles = solution == null
				? Directory.GetFiles(customFolder, "*", SearchOption.AllDirectories).ToList()
				: solution.FilesInProjects.Select(file => file.FullName).ToList();
			var found = new List<FileDiffInfo>();

			for (var i = 0; i < customFiles.Count && !WaitForProcess.Cancel; i++)
			{
				var relativePath = Path.GetRelativePath(customFolder, customFiles[i]);
				progress.Report(new ProgressReport { Progress = i * 100 / customFiles.Count, Message = "Comparing " + relativePath });

				var file = new FileDiffInfo
				{
					Custom = new FileInfo(customFiles[i]),
					Old = ExistingFile(Path.Combine(previousFolder, relativePath)),
					New = ExistingFile(Path.Combine(newFolder, relativePath)),
					CustomRoot = customFolder
				};
				if (Differ(file.Old, file.New))
				{
					found.Add(file);
				}
			}
			return found;
		}
		//--------------------------------------------------------------------------
		static FileInfo ExistingFile(string path) => File.Exists(path) ? new FileInfo(path) : null;
		//--------------------------------------------------------------------------
		/// <summary>
		/// True when only one of the two exists or their bytes differ.
		/// </summary>
		static bool Differ(FileInfo oldFile, FileInfo newFile)
		{
			if (oldFile == null || newFile == null)
			{
				return oldFile != newFile;
			}
			return oldFile.Length != newFile.Length
				|| !File.ReadAllBytes(oldFile.FullName).AsSpan().SequenceEqual(File.ReadAllBytes(newFile.FullName));
		}
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
