/*
 * Backs a view that compares a file from a custom folder against one or two files from a second,
 * scanned folder. The custom folder path comes from and goes to the shared settings, and its files
 * are listed recursively, as are the files in the super-diff folder. Choosing a custom file
 * filters the super-diff list to names containing the chosen file's name. The diff and merge
 * commands need one custom file plus one or two selected super-diff files, and both pass those
 * files to Tools.ShowDiffOfFiles, differing only in the merge flag and the event they raise.
 */
using LorveTec.Types;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace LorveTec.ViewModels
{
    public class SuperDiffViewModel : BaseViewModel
    {

        public event EventHandler FilesDiffed;

        private DelegateCommand<object> _DiffCmd;
        public DelegateCommand<object> DiffCmd
        {
            get
            {
                if (_DiffCmd == null)
                {
                    _DiffCmd = new DelegateCommand<object>(Diff, CanDiff);
                }
                return _DiffCmd;
            }
        }


        bool CanDiff(object arg)
        {
            // Needs a chosen custom file and either one or two super-diff selections. Example:
            // three selected items fail the upper bound, so both commands are disabled.
            return CustomSelected != null && _SuperDiffSelectedItems.Count > 0 && _SuperDiffSelectedItems.Count < 3;
        }

        void Diff(object arg)
        {
            // With a single selection New stays null, so only the custom file and the first
            // selection are given to the tool.
            var files = new FileDiffInfo();
            files.Custom = CustomSelected.Custom;
            files.Old = _SuperDiffSelectedItems[0].Custom;
            files.New = _SuperDiffSelectedItems.Count > 1 ? _SuperDiffSelectedItems[1].Custom : null;
            Tools.ShowDiffOfFiles(files, false);
            FilesDiffed?.Invoke(this, new());
        }

        public event EventHandler FilesMerged;

        private DelegateCommand<object> _MergeCmd;
        public DelegateCommand<object> MergeCmd
        {
            get
            {
                if (_MergeCmd == null)
                {
                    _MergeCmd = new DelegateCommand<object>(Merge, CanMerge);
                }
                return _MergeCmd;
            }
        }
        /// <summary>
        /// Merge uses the same enablement rule as diff, so both buttons always share one enabled
        /// state.
        /// </summary>
        bool CanMerge(object arg)
        {
            return CanDiff(arg);
        }
        /// <summary>
        /// Builds the same file set as Diff but passes true to Tools.ShowDiffOfFiles and raises
        /// FilesMerged instead.
        /// </summary>
        void Merge(object arg)
        {
            var files = new FileDiffInfo();
            files.Custom = CustomSelected.Custom;
            files.Old = _SuperDiffSelectedItems[0].Custom;
            files.New = _SuperDiffSelectedItems.Count > 1 ? _SuperDiffSelectedItems[1].Custom : null;
            Tools.ShowDiffOfFiles(files, true);
            FilesMerged?.Invoke(this, new());
        }


        #region Custom Tab

        /// <summary>
        /// No local backing field: the value lives in the shared settings, so changing it here also
        /// saves it there.
        /// </summary>
        public string CustomFolder
        {
            get { return Controller.Settings.CustomFolder; }
            set
            {
                if (this.Controller.Settings.CustomFolder == value) return;
                Controller.Settings.CustomFolder = value;
                CustomFolderChanged();
            }
        }

        private void CustomFolderChanged()
        {
            OnPropertyChanged("CustomFolder");
            LoadCustomFiles();
        }

        public void LoadCustomFiles()
        {
            // The list is emptied first, so a path that is not a directory leaves it empty.
            CustomFiles.Items.Clear();
            if (!Tools.IsDirectory(CustomFolder)) return;

            // Scans subfolders too, and each entry records the root folder it was found under.
            foreach (var f in Directory.GetFiles(CustomFolder, "*.*", SearchOption.AllDirectories).ToList())
            {
                CustomFiles.Items.Add(new FileDiffInfo() { Custom = new FileInfo(f), CustomRoot = CustomFolder });
            }
            CustomFiles.ItemsFilteredSorted.Refresh();
        }

        private ListFilteredSorted<FileDiffInfo> _CustomFiles = new ListFilteredSorted<FileDiffInfo>();
        public ListFilteredSorted<FileDiffInfo> CustomFiles
        {
            get
            {
                return _CustomFiles;
            }
            set
            {
                if (_CustomFiles == value) return;
                _CustomFiles = value;
                OnPropertyChanged();
            }
        }


        private FileDiffInfo _CustomSelected;
        public FileDiffInfo CustomSelected
        {
            get
            {
                return _CustomSelected;
            }
            set
            {
                if (_CustomSelected == value) return;
                _CustomSelected = value;
                OnPropertyChanged();
                // The filter is replaced only for a non-null file; clearing the selection keeps
                // the previous filter.
                if (value != null && value.Custom != null)
                {
                    SuperDiffFiles.FilterMethod = o =>
                    {
                        if (o is not FileDiffInfo fdi) return false;
                        return fdi.Custom != null && fdi.Custom.Name.Contains(value.Custom.Name);
                    };
                    SuperDiffFiles.ItemsFilteredSorted.Refresh();
                }
                // Both commands depend on the chosen custom file, so their enabled state is
                // re-evaluated after every change.
                DiffCmd.RaiseCanExecuteChanged();
                MergeCmd.RaiseCanExecuteChanged();
            }
        }

        #endregion
        #region Super Diff Tab

        private string _SuperDiffFolder;
        public string SuperDiffFolder
        {
            get
            {
                return _SuperDiffFolder;
            }
            set
            {
                if (_SuperDiffFolder == value) return;
                _SuperDiffFolder = value;
                OnPropertyChanged();
                // Same reload as LoadCustomFiles, but this folder is kept only in this view model
                // and is not saved to settings.
                SuperDiffFiles.Items.Clear();
                if (Tools.IsDirectory(value))
                {
                    foreach (var f in Directory.GetFiles(value, "*.*", SearchOption.AllDirectories).ToList())
                    {
                        SuperDiffFiles.Items.Add(new FileDiffInfo() { Custom = new FileInfo(f), CustomRoot = SuperDiffFolder });
                    }
                    SuperDiffFiles.ItemsFilteredSorted.Refresh();
                }
            }
        }

        private ListFilteredSorted<FileDiffInfo> _SuperDiffFiles = new ListFilteredSorted<FileDiffInfo>();
        public ListFilteredSorted<FileDiffInfo> SuperDiffFiles
        {
            get
            {
                return _SuperDiffFiles;
            }
            set
            {
                if (_SuperDiffFiles == value) return;
                _SuperDiffFiles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kept as a single instance for the view model's lifetime; the public setter refills it
        /// rather than replacing it.
        /// </summary>
        private ObservableCollection<FileDiffInfo> _SuperDiffSelectedItems = new ObservableCollection<FileDiffInfo>();
        public IList SuperDiffSelectedItems
        {
            get
            {
                return _SuperDiffSelectedItems;
            }
            set
            {
                // Copies the incoming selection into the existing collection; each element is cast
                // to FileDiffInfo, so an item of any other type throws.
                _SuperDiffSelectedItems.Clear();
                foreach (FileDiffInfo s in value)
                {
                    _SuperDiffSelectedItems.Add(s);
                }
                OnPropertyChanged();
                DiffCmd.RaiseCanExecuteChanged();
                MergeCmd.RaiseCanExecuteChanged();
            }
        }


        #endregion
        public SuperDiffViewModel(Controller controller)
        {
            this.Controller = controller;
            // Any change to Settings.CustomFolder, whether made here or elsewhere, reaches
            // CustomFolderChanged through this handler.
            this.Controller.Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is lowercased before comparing, so a notification for CustomFolder in any
            // letter case triggers the reload.
            if (e.PropertyName.ToLower() == "customfolder")
            {
                CustomFolderChanged();
            }
        }
    }
}
