/*
 * Compares a custom folder against a previous and a new parent folder, with all three paths stored
 * in Controller.Settings. When the custom folder changes, whether through the setter or a settings
 * notification, the view model refreshes the diff command's availability and rescans for solution
 * files. Running the diff creates a FolderDiff and forwards its notifications, confirmations and
 * progress to this view model. When the diff finishes, its files replace Files, stray files are
 * recomputed for the selected solution, and FoldersDiffed is raised.
 */
using LorveTec.Types;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace LorveTec.ViewModels
{
	//==================================================================================
	public class UpgradeCustomViewModel : BaseViewModel
	{
		#region Variables
			private DelegateCommand<object> _DiffFoldersCmd;
			private ListFilteredSorted<FileDiffInfo> _Files = new();
			private ListFilteredSorted<SolutionInfo> _Solutions = new();
			private ListFilteredSorted<FileInfo> _StrayFiles = new();
		#endregion
		#region Init
			public UpgradeCustomViewModel(Controller controller)
			{
				Controller = controller;
				// Keeps only FileDiffInfo items with a non-null Custom whose name contains
				// ItemFilter. Both sides are lowercased, so the filter "form" matches
				// "MainForm.cs".
				_Files.FilterMethod = delegate (object item)
				{
					if (!(item is FileDiffInfo file))
					{
						return false;
					}
					return (file.Custom is not null) && file.Custom.Name.ToLower().Contains(_Files.ItemFilter.ToLower());
				};
				// With this subscription, a CustomFolder change made anywhere in Settings also
				// triggers the rescan, not just a change made through this view model's setter.
				Controller.Settings.PropertyChanged += Settings_PropertyChanged;
			}
			private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// The property name is lowercased before comparing, so any casing of
				// "CustomFolder" matches.
				if (e.PropertyName.ToLower() == "customfolder")
				{
					CustomFolderChanged();
				}
			}
		#endregion
		#region Properties
			public string CustomFolder
			{
				get => Controller.Settings.CustomFolder;
				set
				{
					// Returning early on an unchanged value avoids a needless directory rescan.
					if (Controller.Settings.CustomFolder == value)
					{
						return;
					}
					Controller.Settings.CustomFolder = value;
					CustomFolderChanged();
				}
			}
			private void CustomFolderChanged()
			{
				// Raise OnPropertyChanged and CanExecuteChanged for CustomFolder and commands
				OnPropertyChanged("CustomFolder");
				// The DiffFoldersCmd getter creates the command on first access, so this call
				// works even before any binding has read the command.
				DiffFoldersCmd.RaiseCanExecuteChanged();
				// Solutions
				FindSolutions();
			}
			public ListFilteredSorted<FileDiffInfo> Files
			{
				get => _Files;
				set
				{
					if (_Files == value)
					{
						return;
					}
					_Files = value;
					OnPropertyChanged();
				}
			}
			public string NewParentFolder
			{
				get => Controller.Settings.NewParentFolder;
				set
				{
					if (Controller.Settings.NewParentFolder == value)
					{
						return;
					}
					Controller.Settings.NewParentFolder = value;
					OnPropertyChanged();
					// CanDiffFolders depends on all three folders, so each folder setter must
					// raise CanExecuteChanged.
					DiffFoldersCmd.RaiseCanExecuteChanged();
				}
			}
			public string PreviousParentFolder
			{
				get => Controller.Settings.PreviousParentFolder;
				set
				{
					if (Controller.Settings.PreviousParentFolder == value)
					{
						return;
					}
					Controller.Settings.PreviousParentFolder = value;
					OnPropertyChanged();
					DiffFoldersCmd.RaiseCanExecuteChanged();
				}
			}
			public ListFilteredSorted<SolutionInfo> Solutions
			{
				get => _Solutions;
				set
				{
					if (_Solutions == value)
					{
						return;
					}
					_Solutions = value;
					OnPropertyChanged();
				}
			}
			public ListFilteredSorted<FileInfo> StrayFiles
			{
				get => _StrayFiles;
				set
				{
					if (_StrayFiles == value)
					{
						return;
					}
					_StrayFiles = value;
					OnPropertyChanged();
				}
			}
		#endregion
		#region Events
			public event EventHandler FoldersDiffed;
		#endregion
		#region Commands and Actions
			public DelegateCommand<object> DiffFoldersCmd
			{
				get
				{
					if (_DiffFoldersCmd is null)
					{
						// The command is built once. CanDiffFolders is re-evaluated only when
						// RaiseCanExecuteChanged is called.
						_DiffFoldersCmd = new DelegateCommand<object>(DiffFolders, CanDiffFolders);
					}
					return _DiffFoldersCmd;
				}
			}
			/// <summary>
			/// The command is enabled only when all three paths are existing directories according
			/// to Tools.IsDirectory.
			/// </summary>
			private bool CanDiffFolders(object arg) => 
				(Tools.IsDirectory(CustomFolder)) &&
				(Tools.IsDirectory(NewParentFolder)) &&
				(Tools.IsDirectory(PreviousParentFolder));
			private void DiffFolders(object arg)
			{
				// A fresh FolderDiff is created for each run. Its results arrive through the
				// Finished handler rather than from the DiffFiles call.
				FolderDiff differ = new ();
				differ.Notify.Raised += Differ_NotifyRaised;
				differ.Confirm.Raised += Differ_ConfirmRaised;
				differ.PropertyChanged += Differ_PropertyChanged;
				differ.Finished += Differ_Finished;
				// If no SolutionInfo is current in the Solutions view, the diff runs with a null
				// solution.
				if(!(Solutions.ItemsFilteredSorted.CurrentItem is SolutionInfo solution))
				{
					differ.DiffFiles(CustomFolder, PreviousParentFolder, NewParentFolder, null);
					return;
				}
				differ.DiffFiles(CustomFolder, PreviousParentFolder, NewParentFolder, solution);
			}
			private void Differ_Finished(object sender, EventArgs e)
			{
				// The item list is replaced in place, then Refresh makes the filtered and sorted
				// view reapply the filter.
				Files.Items.Clear();
				foreach(FileDiffInfo file in (sender as FolderDiff).Files)
				{
					Files.Items.Add(file);
				}
				Files.ItemsFilteredSorted.Refresh();
				FindStrayFiles();
				FoldersDiffed?.Invoke(this, new EventArgs());
			}
			private void Differ_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Copies the differ's progress state into this view model's WaitForProcess.
				// Property names other than these three are ignored.
				switch (e.PropertyName.ToLower())
				{
					case "inprogress":
					{
						WaitForProcess.InProgress = (sender as ExtendedBaseInfo).WaitForProcess.InProgress;
						break;
					}
					case "progress":
					{
						WaitForProcess.Progress = (sender as ExtendedBaseInfo).WaitForProcess.Progress;
						break;
					}
					case "message":
					{
						WaitForProcess.Message = (sender as ExtendedBaseInfo).WaitForProcess.Message;
						break;
					}
					default:
					{
						break;
					}
				}
			}
			private void Differ_ConfirmRaised(object sender, InteractionRequestedEventArgs e)
			{
				// The confirmation is forwarded only while IsConfirmAlive is true; otherwise it is
				// dropped.
				if(IsConfirmAlive)
				{
					_Confirm.Raise(e.Context as Confirmation);
				}
			}
			private void Differ_NotifyRaised(object sender, InteractionRequestedEventArgs e)
			{
				if(IsNotifyAlive)
				{
					Notify.Raise(e.Context as Notification);
				}
			}
			public void FindSolutions()
			{
				Solutions.Items.Clear();
				if(Tools.IsDirectory(CustomFolder))
				{
					// Searches all subfolders for files matching "*.*sln". The first result is
					// then made current, so later diffs and the stray-file search have a solution.
					// If the folder is invalid, the list stays empty.
					foreach(string fullPath in Directory.GetFiles(CustomFolder, "*.*sln", SearchOption.AllDirectories))
					{
						Solutions.Items.Add(new SolutionInfo() { FullPath = fullPath });
					}
					Solutions.ItemsFilteredSorted.Refresh();
					Solutions.ItemsFilteredSorted.MoveCurrentToFirst();
				}
			}
			private void FindStrayFiles()
			{
				StrayFiles.Items.Clear();
				// Without a current solution, StrayFiles stays empty.
				if(!(Solutions.ItemsFilteredSorted.CurrentItem is SolutionInfo solution))
				{
					return;
				}
				// Builds the set of known files: the solution file, each project file and each
				// file listed in the projects.
				List<FileInfo> slnFiles = new() { new FileInfo(solution.FullPath) };
				foreach(ProjectInfo project in solution.Projects)
				{
					slnFiles.Add(new FileInfo(project.FullPath));
				}
				foreach(FileInfo file in solution.FilesInProjects)
				{
					slnFiles.Add(file);
				}
				// Go through all files in CustomFolder and get any file that
				// is not part of the solution and stick it in StrayFiles to let the user know
				string[] allFilesArr = Directory.GetFiles(CustomFolder, "*.*", SearchOption.AllDirectories);
				foreach(string filePath in allFilesArr)
				{
					// Any path containing "! Setup" is skipped.
					if(filePath.Contains("! Setup"))
					{
						continue;
					}
					FileInfo file = new (filePath);
					// A file is stray when no known file has an identical FullName and its
					// extension does not start with ".trd". The comparison is case-sensitive, and
					// ".trdx" is excluded too.
					if((slnFiles.Where(f=>f.FullName == file.FullName).FirstOrDefault() is null) && (!file.Extension.StartsWith(".trd")))
					{
						StrayFiles.Items.Add(file);
					}
				}
				StrayFiles.ItemsFilteredSorted.Refresh();
			}
		#endregion
	}
	//==================================================================================
}
