/*
 * Compares a new release folder with the previous one and lists the changed .crm and .tbl files
 * that no project references yet, so they can be attached to a project. DiffFoldersCmd hands both
 * folders to a FolderDiff instance. While the diff runs, its notifications, confirmations and
 * progress are relayed into this view model, and the user's cancel flag is passed back to it. When
 * the diff finishes, the project list is rebuilt from the project files under the new folder, and
 * the changed-file list is filtered against the file entries those projects contain. All run
 * handlers are then detached. AddFileToProjectCmd adds the selected file to the selected project
 * and drops it from the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorveTec.Types;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace LorveTec.ViewModels
{
    public class ReleaseVersionViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are created lazily, on first access through their properties.
        /// </summary>
        DelegateCommand<object> _AddFileToProjectCmd;
        DelegateCommand<object> _DiffFoldersCmd;
        ListFilteredSorted<FileDiffInfo> _Files = new ListFilteredSorted<FileDiffInfo>();
        ListFilteredSorted<ProjectInfo> _Projects = new ListFilteredSorted<ProjectInfo>();
        ListFilteredSorted<SolutionInfo> _Solutions = new ListFilteredSorted<SolutionInfo>();
        ListFilteredSorted<FileInfo> _StrayFiles = new ListFilteredSorted<FileInfo>();

        /// <summary>
        /// One differ instance is reused across runs. Its handlers are attached for each run in
        /// DiffFolders and removed again in Differ_Finished.
        /// </summary>
        readonly FolderDiff differ = new FolderDiff();

        public ReleaseVersionViewModel(Controller controller)
        {
            Controller = controller;
            // The file filter keeps only entries that have a Custom side whose name contains the
            // filter text, ignoring case. Entries without a Custom side never show.
            _Files.FilterMethod = (x) => { var s = x as FileDiffInfo; return x == null ? false : (s.Custom == null ? false : s.Custom.Name.ToLower().Contains(_Files.ItemFilter.ToLower())); };

            // Included projects are listed first, then projects are sorted by path.
            _Projects.ItemsFilteredSorted.SortDescriptions.Add(new SortDescription("IsIncluded", ListSortDirection.Descending));
            _Projects.ItemsFilteredSorted.SortDescriptions.Add(new SortDescription("FullPath", ListSortDirection.Ascending));
            _Projects.FilterMethod = (x) => { var s = x as ProjectInfo; return x == null ? false : s.FullPath.ToLower().Contains(_Projects.ItemFilter.ToLower()); };

            // Adding a file needs a current item in both lists, so a selection change in either
            // list re-evaluates the add command.
            _Projects.ItemsFilteredSorted.CurrentChanged += ItemsFilteredSorted_CurrentChanged;
            _Files.ItemsFilteredSorted.CurrentChanged += ItemsFilteredSorted_CurrentChanged;
        }

        private void ItemsFilteredSorted_CurrentChanged(object sender, EventArgs e)
        {
            AddFileToProjectCmd.RaiseCanExecuteChanged();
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
                OnPropertyChanged(nameof(Files));
            }
        }

        public string NewVersionFolder
        {
            // Both folders are stored in Controller.Settings rather than in this view model.
            // Changing either one re-evaluates whether the diff can run.
            get => Controller.Settings.NewVersionFolder;

            set
            {
                if (Controller.Settings.NewVersionFolder == value)
                {
                    return;
                }

                Controller.Settings.NewVersionFolder = value;
                OnPropertyChanged(nameof(NewVersionFolder));
                DiffFoldersCmd.RaiseCanExecuteChanged();
            }
        }

        public string PreviousVersionFolder
        {
            get => Controller.Settings.PreviousVersionFolder;

            set
            {
                if (Controller.Settings.PreviousVersionFolder == value)
                {
                    return;
                }

                Controller.Settings.PreviousVersionFolder = value;
                OnPropertyChanged(nameof(PreviousVersionFolder));
                DiffFoldersCmd.RaiseCanExecuteChanged();
            }
        }

        public ListFilteredSorted<ProjectInfo> Projects
        {
            get => _Projects;
            set
            {
                if (_Projects == value)
                {
                    return;
                }

                _Projects = value;
                OnPropertyChanged(nameof(Projects));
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
                OnPropertyChanged(nameof(Solutions));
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
                OnPropertyChanged(nameof(StrayFiles));
            }
        }

        public event EventHandler FileAddedToProject;
        public DelegateCommand<object> AddFileToProjectCmd
        {
            get
            {
                if (_AddFileToProjectCmd == null)
                {
                    _AddFileToProjectCmd = new DelegateCommand<object>(AddFileToProject, CanAddFileToProject);
                }
                return _AddFileToProjectCmd;
            }
        }
        private bool CanAddFileToProject(object arg)
        {
            return (Files.ItemsFilteredSorted.CurrentItem != null && Projects.ItemsFilteredSorted.CurrentItem != null);
        }

        private void AddFileToProject(object arg)
        {
            var proj = Projects.ItemsFilteredSorted.CurrentItem as ProjectInfo;
            var file = Files.ItemsFilteredSorted.CurrentItem as FileDiffInfo;

            // The path added to the project comes from the file's New side, while the list filter
            // works on its Custom side.
            Tools.AddFileToProject(file.New.FullName, proj.FullPath);

            // Removing the item keeps the list limited to files that are not yet in a project.
            Files.RemoveItem(file);

            if (FileAddedToProject != null)
            {
                FileAddedToProject.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler FoldersDiffed;
        public DelegateCommand<object> DiffFoldersCmd
        {
            get
            {
                if (_DiffFoldersCmd == null)
                {
                    _DiffFoldersCmd = new DelegateCommand<object>(DiffFolders, CanDiffFolders);
                }
                return _DiffFoldersCmd;
            }
        }
        private bool CanDiffFolders(object arg)
        {
            // Both paths must name existing directories. The folder setters raise
            // CanExecuteChanged, so this check is repeated on every change.
            return (Tools.IsDirectory(NewVersionFolder) && Tools.IsDirectory(PreviousVersionFolder));
        }
        private void DiffFolders(object arg)
        {
            differ.Notify.Raised += Differ_NotifyRaised;
            differ.Confirm.Raised += Differ_ConfirmRaised;

            differ.WaitForProcess.PropertyChanged += WaitForProcess_PropertyChanged;
            differ.DiffFiles(NewVersionFolder, PreviousVersionFolder, NewVersionFolder, null);
            differ.Finished += Differ_Finished;
            // Any property change on this view model's wait state copies its Cancel flag to the
            // differ, so the user's cancel reaches the running diff.
            WaitForProcess.PropertyChanged += CancelDiff;
        }

        private void CancelDiff(object sender, PropertyChangedEventArgs e)
        {
            differ.WaitForProcess.Cancel = WaitForProcess.Cancel;
        }

        private void WaitForProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var s = sender as ProgressStatus;
            // The differ's progress state is mirrored onto this view model's WaitForProcess by
            // lower-cased property name. Other property names are ignored.
            switch (e.PropertyName.ToLower())
            {
                case "cancel":
                    WaitForProcess.Cancel = s.Cancel;
                    break;
                case "canbecanceled":
                    WaitForProcess.CanBeCanceled = s.CanBeCanceled;
                    break;
                case "inprogress":
                    WaitForProcess.InProgress = s.InProgress;
                    break;
                case "progress":
                    WaitForProcess.Progress = s.Progress;
                    break;
                case "message":
                    WaitForProcess.Message = s.Message;
                    break;
            }
        }

        private void Differ_Finished(object sender, EventArgs e)
        {
            // The project list is rebuilt from scratch from every file under the new folder, at
            // any depth, whose extension ends in proj, such as a.csproj.
            Projects.Items.Clear();
            foreach (var p in Directory.GetFiles(NewVersionFolder, "*.*proj", SearchOption.AllDirectories))
            {
                Projects.Items.Add(new ProjectInfo { FullPath = p });
            }
            Projects.ItemsFilteredSorted.Refresh();

            Files.Items.Clear();
            // The differ's result replaces the file list. CheckProjectFileList then prunes it
            // before the view refreshes, so only the filtered set is shown.
            foreach (FileDiffInfo d in (sender as FolderDiff).Files)
            {
                Files.Items.Add(d);
            }
            CheckProjectFileList();
            Files.ItemsFilteredSorted.Refresh();

            // Every per-run handler is detached here, so the next DiffFolders call does not attach
            // them a second time and fire each callback twice.
            differ.Notify.Raised -= Differ_NotifyRaised;
            differ.Confirm.Raised -= Differ_ConfirmRaised;
            differ.WaitForProcess.PropertyChanged -= WaitForProcess_PropertyChanged;
            differ.Finished -= Differ_Finished;
            WaitForProcess.PropertyChanged -= CancelDiff;

            if (FoldersDiffed != null)
            {
                FoldersDiffed.Invoke(this, new EventArgs());
            }
        }

        private void Differ_ConfirmRaised(object sender, InteractionRequestedEventArgs e)
        {
            // The differ's prompt is relayed only while IsConfirmAlive reports a live request on
            // this view model.
            if (IsConfirmAlive)
            {
                _Confirm.Raise(e.Context as Confirmation);
            }
        }

        private void Differ_NotifyRaised(object sender, InteractionRequestedEventArgs e)
        {
            if (IsNotifyAlive)
            {
                Notify.Raise(e.Context as Notification);
            }
        }

        private void CheckProjectFileList()
        {
            // Holds pairs of lower-cased project name and absolute file path, one pair for each
            // file entry in every project.
            var projectfiles = new List<Tuple<string, string>>();
            foreach (var p in Projects.Items)
            {
                var projrootpath = Path.GetFullPath(Path.GetDirectoryName(p.FullPath));
                var pfiles = XDocument.Load(p.FullPath);
                
                // Only direct child elements of the root that are named file are read. Each holds
                // a path relative to the project's folder.
                var fl = pfiles.Root.Elements("file");
                foreach (var f in fl)
                {
                    var fpath = f.Value;
                    // Combining the path with the project folder and passing it through Uri
                    // resolves relative segments. For example, ..\Data\a.tbl in C:\New\Proj gives
                    // C:\New\Data\a.tbl.
                    var fullfilepath = new Uri(Path.Combine(projrootpath, fpath));
                    projectfiles.Add(new Tuple<string, string>(p.Name.ToLower(), fullfilepath.LocalPath));
                }
            }

            // A project counts as a release project when its lower-cased name contains any of
            // these words, for example dev1_main.
            string[] releaseProjNames = { "fix", "dev1", "patches" };
            // The loop iterates over a copy because matching entries are removed from Files.Items
            // inside it.
            var current = Files.Items.ToList();
            // Trimming the trailing separator lets C:\New\ compare equal to a DirectoryName of
            // C:\New.
            var newVersionFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(NewVersionFolder));
            foreach (var changedFile in current)
            {
                // Files without a Custom side, and files that are not .crm or .tbl, are dropped
                // outright.
                if (changedFile.Custom == null || !IsValidFileType(changedFile.Custom.FullName))
                {
                    Files.Items.Remove(changedFile);
                    continue;
                }
                // A file directly in the new folder's root is dropped only when a release project
                // lists it. A root file that only other projects reference stays in the list.
                if (string.Equals(changedFile.Custom.DirectoryName, newVersionFolder, StringComparison.OrdinalIgnoreCase))
                {
                    if (projectfiles.Where(t => releaseProjNames.Any(t.Item1.Contains)).Where(t => t.Item2.ToLower() == changedFile.Custom.FullName.ToLower()).Count() > 0)
                    {
                        Files.Items.Remove(changedFile);
                    }
                    continue;
                }

                // A file in a subfolder is dropped when any project lists it, compared by full
                // path ignoring case.
                if (projectfiles.Where(t => t.Item2.ToLower() == changedFile.Custom.FullName.ToLower()).Count() > 0)
                {
                    Files.Items.Remove(changedFile);
                }

            }
        }

        /// <summary>
        /// The extension test ignores case: a.CRM and b.tbl pass, while c.tbl.bak does not.
        /// </summary>
        private bool IsValidFileType(string CheckThisFile)
        {
            if (CheckThisFile.EndsWith(".crm", StringComparison.OrdinalIgnoreCase)) { return true; }
            if (CheckThisFile.EndsWith(".tbl", StringComparison.OrdinalIgnoreCase)) { return true; }

            return false;
        }
    }
}
