/*
 * Holds the user's external diff and merge tool settings plus remembered folders and preferences,
 * and writes them to disk through Tools.SaveSettings on every real change. There are four tool
 * pairs (three-file diff, three-file merge, two-file diff, two-file merge), each with an
 * executable path, a command line template, a reset command and an event that fires after a reset.
 * A shared loading flag suppresses saving while the constructor fills the properties from
 * Tools.LoadSettings or, if that fails, from the defaults. Each reset command is enabled only
 * while its pair differs from the defaults, so every pair setter re-queries that command.
 */
using LorveTec.Types;
using Newtonsoft.Json;
using Prism.Commands;
using System;

namespace LorveTec.ViewModels
{



    /// <summary>
    /// Opt-in serialization means only members marked JsonProperty are written, so the default
    /// values, commands, events and the loading flag never reach the settings file.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// True only inside the constructor; every setter checks it so that loading or defaulting
        /// the settings does not trigger one save per property.
        /// </summary>
        bool loading;

        public event EventHandler SetAllDefaultsSet;

        private DelegateCommand<object> _SetAllDefaultsCmd;
        /// <summary>
        /// Created on first access and then reused, so handlers and RaiseCanExecuteChanged calls
        /// always target the same instance; the other command properties here follow the same
        /// pattern.
        /// </summary>
        public DelegateCommand<object> SetAllDefaultsCmd
        {
            get
            {
                if (_SetAllDefaultsCmd == null)
                {
                    _SetAllDefaultsCmd = new DelegateCommand<object>(SetAllDefaults, CanSetAllDefaults);
                }
                return _SetAllDefaultsCmd;
            }
        }

        /// <summary>
        /// Resetting everything is always allowed, even when all four pairs already hold their
        /// defaults.
        /// </summary>
        bool CanSetAllDefaults(object arg)
        {
            return true;
        }

        /// <summary>
        /// Runs the four per-pair resets in a fixed order and raises SetAllDefaultsSet only after
        /// all of them. Only the tool paths and command lines are reset; the folder, theme, email
        /// and module values below are left untouched.
        /// </summary>
        void SetAllDefaults(object arg)
        {
            ThreeFileDiffDefaultsCmd.Execute(null);
            ThreeFileMergeDefaultsCmd.Execute(null);
            TwoFileDiffDefaultsCmd.Execute(null);
            TwoFileMergeDefaultsCmd.Execute(null);
            SetAllDefaultsSet?.Invoke(this, new());
        }

        public event EventHandler ThreeFileDiffDefaultsSet;

        /// <summary>
        /// Default values live in plain fields rather than constants; they are not marked
        /// JsonProperty, so they are neither saved nor loaded.
        /// </summary>
        private string threeFileDiffDefaultApp = @"C:\Program Files\KDiff3\kdiff3.exe";
        /// <summary>
        /// Numbered placeholders stand for the files handed to the tool; the diff template lists
        /// three of them in order.
        /// </summary>
        private string threeFileDiffDefaultCmdLine = @"{0} {1} {2}";
        private DelegateCommand<object> _ThreeFileDiffDefaultsCmd;
        public DelegateCommand<object> ThreeFileDiffDefaultsCmd
        {
            get
            {
                if (_ThreeFileDiffDefaultsCmd == null)
                {
                    _ThreeFileDiffDefaultsCmd = new DelegateCommand<object>(ThreeFileDiffDefaults, CanThreeFileDiffDefaults);
                }
                return _ThreeFileDiffDefaultsCmd;
            }
        }

        bool CanThreeFileDiffDefaults(object arg)
        {
            // Enabled when either value differs from its default. Example: on first run with no
            // stored path the app is null, which differs from the default, so the button is
            // enabled; right after a reset both match and it is disabled.
            return _ThreeFileDiffApp != threeFileDiffDefaultApp || _ThreeFileDiffCmdLine != threeFileDiffDefaultCmdLine;
        }

        void ThreeFileDiffDefaults(object arg)
        {
            // Each assignment goes through its setter, so outside loading this reset saves the
            // settings twice, once per value.
            ThreeFileDiffApp = threeFileDiffDefaultApp;
            ThreeFileDiffCmdLine = threeFileDiffDefaultCmdLine;
            ThreeFileDiffDefaultsSet?.Invoke(this, new());
        }

        private string _ThreeFileDiffApp;
        [JsonProperty]
        public string ThreeFileDiffApp
        {
            get { return _ThreeFileDiffApp; }
            set
            {
                // Assigning an equal value returns here, so no notification, command refresh or
                // save happens.
                if (_ThreeFileDiffApp == value) return;

                _ThreeFileDiffApp = value;
                OnPropertyChanged();
                // The reset button's enabled state depends on this value, so it must be
                // re-evaluated after every change.
                ThreeFileDiffDefaultsCmd.RaiseCanExecuteChanged();

                // Notification and command refresh still happen while loading; only the save is
                // skipped.
                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _ThreeFileDiffCmdLine;
        [JsonProperty]
        public string ThreeFileDiffCmdLine
        {
            get { return _ThreeFileDiffCmdLine; }
            set
            {
                if (_ThreeFileDiffCmdLine == value) return;

                _ThreeFileDiffCmdLine = value;
                OnPropertyChanged();
                ThreeFileDiffDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        public event EventHandler ThreeFileMergeDefaultsSet;

        private string threeFileMergeDefaultApp = @"C:\Program Files\KDiff3\kdiff3.exe";
        /// <summary>
        /// Reuses placeholder {1} after -o, so the second file given is also named as the output
        /// target.
        /// </summary>
        private string threeFileMergeDefaultCmdLine = @"{0} {1} {2} -o {1}";
        private DelegateCommand<object> _ThreeFileMergeDefaultsCmd;
        public DelegateCommand<object> ThreeFileMergeDefaultsCmd
        {
            get
            {
                if (_ThreeFileMergeDefaultsCmd == null)
                {
                    _ThreeFileMergeDefaultsCmd = new DelegateCommand<object>(ThreeFileMergeDefaults, CanThreeFileMergeDefaults);
                }
                return _ThreeFileMergeDefaultsCmd;
            }
        }

        bool CanThreeFileMergeDefaults(object arg)
        {
            // Same rule as the three-file diff pair: enabled while either the path or the template
            // differs from its default.
            return _ThreeFileMergeApp != threeFileMergeDefaultApp || _ThreeFileMergeCmdLine != threeFileMergeDefaultCmdLine;
        }

        void ThreeFileMergeDefaults(object arg)
        {
            ThreeFileMergeApp = threeFileMergeDefaultApp;
            ThreeFileMergeCmdLine = threeFileMergeDefaultCmdLine;
            ThreeFileMergeDefaultsSet?.Invoke(this, new());
        }

        private string _ThreeFileMergeApp;
        [JsonProperty]
        public string ThreeFileMergeApp
        {
            get { return _ThreeFileMergeApp; }
            set
            {
                if (_ThreeFileMergeApp == value) return;

                _ThreeFileMergeApp = value;
                OnPropertyChanged();
                ThreeFileMergeDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _ThreeFileMergeCmdLine;
        [JsonProperty]
        public string ThreeFileMergeCmdLine
        {
            get { return _ThreeFileMergeCmdLine; }
            set
            {
                // Unlike the other setters, there is no blank line here, but the sequence is the
                // same: compare, store, notify, refresh the reset command, then save unless
                // loading.
                if (_ThreeFileMergeCmdLine == value) return;
                _ThreeFileMergeCmdLine = value;
                OnPropertyChanged();
                ThreeFileMergeDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        public event EventHandler TwoFileDiffDefaultsSet;

        private string TwoFileDiffDefaultApp = @"C:\Program Files\KDiff3\kdiff3.exe";
        /// <summary>
        /// Two placeholders, one per file being compared.
        /// </summary>
        private string TwoFileDiffDefaultCmdLine = @"{0} {1}";
        private DelegateCommand<object> _TwoFileDiffDefaultsCmd;
        public DelegateCommand<object> TwoFileDiffDefaultsCmd
        {
            get
            {
                if (_TwoFileDiffDefaultsCmd == null)
                {
                    _TwoFileDiffDefaultsCmd = new DelegateCommand<object>(TwoFileDiffDefaults, CanTwoFileDiffDefaults);
                }
                return _TwoFileDiffDefaultsCmd;
            }
        }

        bool CanTwoFileDiffDefaults(object arg)
        {
            // Enabled while either two-file diff value differs from its default.
            return _TwoFileDiffApp != TwoFileDiffDefaultApp || _TwoFileDiffCmdLine != TwoFileDiffDefaultCmdLine;
        }

        void TwoFileDiffDefaults(object arg)
        {
            TwoFileDiffApp = TwoFileDiffDefaultApp;
            TwoFileDiffCmdLine = TwoFileDiffDefaultCmdLine;
            TwoFileDiffDefaultsSet?.Invoke(this, new());
        }

        private string _TwoFileDiffApp;
        [JsonProperty]
        public string TwoFileDiffApp
        {
            get { return _TwoFileDiffApp; }
            set
            {
                if (_TwoFileDiffApp == value) return;

                _TwoFileDiffApp = value;
                OnPropertyChanged();
                TwoFileDiffDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _TwoFileDiffCmdLine;
        [JsonProperty]
        public string TwoFileDiffCmdLine
        {
            get { return _TwoFileDiffCmdLine; }
            set
            {
                if (_TwoFileDiffCmdLine == value) return;

                _TwoFileDiffCmdLine = value;
                OnPropertyChanged();
                TwoFileDiffDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        public event EventHandler TwoFileMergeDefaultsSet;

        private string TwoFileMergeDefaultApp = @"C:\Program Files\KDiff3\kdiff3.exe";
        /// <summary>
        /// Two-file merge: {1} appears again after -o, naming the second file as the output.
        /// </summary>
        private string TwoFileMergeDefaultCmdLine = @"{0} {1} -o {1}";
        private DelegateCommand<object> _TwoFileMergeDefaultsCmd;
        public DelegateCommand<object> TwoFileMergeDefaultsCmd
        {
            get
            {
                if (_TwoFileMergeDefaultsCmd == null)
                {
                    _TwoFileMergeDefaultsCmd = new DelegateCommand<object>(TwoFileMergeDefaults, CanTwoFileMergeDefaults);
                }
                return _TwoFileMergeDefaultsCmd;
            }
        }


        bool CanTwoFileMergeDefaults(object arg)
        {
            // Enabled while either two-file merge value differs from its default.
            return _TwoFileMergeApp != TwoFileMergeDefaultApp || _TwoFileMergeCmdLine != TwoFileMergeDefaultCmdLine;
        }

        void TwoFileMergeDefaults(object arg)
        {
            TwoFileMergeApp = TwoFileMergeDefaultApp;
            TwoFileMergeCmdLine = TwoFileMergeDefaultCmdLine;
            TwoFileMergeDefaultsSet?.Invoke(this, new());
        }

        private string _TwoFileMergeApp;
        [JsonProperty]
        public string TwoFileMergeApp
        {
            get { return _TwoFileMergeApp; }
            set
            {
                if (_TwoFileMergeApp == value) return;

                _TwoFileMergeApp = value;
                OnPropertyChanged();
                TwoFileMergeDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _TwoFileMergeCmdLine;
        [JsonProperty]
        public string TwoFileMergeCmdLine
        {
            get { return _TwoFileMergeCmdLine; }
            set
            {
                if (_TwoFileMergeCmdLine == value) return;

                _TwoFileMergeCmdLine = value;
                OnPropertyChanged();
                TwoFileMergeDefaultsCmd.RaiseCanExecuteChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        // Super Diff Tab

        private string _CustomFolder;
        /// <summary>
        /// Read and written by SuperDiffViewModel through Controller.Settings, which listens to
        /// this object's PropertyChanged to reload its file list.
        /// </summary>
        [JsonProperty]
        public string CustomFolder
        {
            get { return _CustomFolder; }
            set
            {
                // Properties from here down have no reset command, so their setters only notify
                // and save.
                if (_CustomFolder == value) return;

                _CustomFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        // Custom Parent Folder Diff Tab

        private string _NewParentFolder;
        [JsonProperty]
        public string NewParentFolder
        {
            get { return _NewParentFolder; }
            set
            {
                if (_NewParentFolder == value) return;

                _NewParentFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _PreviousParentFolder;
        [JsonProperty]
        public string PreviousParentFolder
        {
            get { return _PreviousParentFolder; }
            set
            {
                if (_PreviousParentFolder == value) return;

                _PreviousParentFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        // Custom Version Folder Diff Tab

        private string _NewVersionFolder;
        [JsonProperty]
        public string NewVersionFolder
        {
            get { return _NewVersionFolder; }
            set
            {
                if (_NewVersionFolder == value) return;

                _NewVersionFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _PreviousVersionFolder;
        [JsonProperty]
        public string PreviousVersionFolder
        {
            get { return _PreviousVersionFolder; }
            set
            {
                if (_PreviousVersionFolder == value) return;

                _PreviousVersionFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        /// <summary>
        /// Stored and saved like the folder values; nothing in this class reads it.
        /// </summary>
        private string _UserEmail;
        [JsonProperty]
        public string UserEmail
        {
            get { return _UserEmail; }
            set
            {
                if (_UserEmail == value) return;

                _UserEmail = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _LastUsedModule;
        [JsonProperty]
        public string LastUsedModule
        {
            get { return _LastUsedModule; }
            set
            {
                if (_LastUsedModule == value) return;

                _LastUsedModule = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _ServerFolder;
        [JsonProperty]
        public string ServerFolder
        {
            get { return _ServerFolder; }
            set
            {
                if (_ServerFolder == value) return;

                _ServerFolder = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        private string _Theme;
        [JsonProperty]
        public string Theme
        {
            get { return _Theme; }
            set
            {
                if (_Theme == value) return;

                _Theme = value;
                OnPropertyChanged();

                if (loading) return;

                Tools.SaveSettings(this);
            }
        }

        /// <summary>
        /// The controller must be stored before loading starts, and the loading flag must stay set
        /// for the whole load-or-default step so no partial settings are saved.
        /// </summary>
        public SettingsViewModel(Controller controller)
        {
            this.Controller = controller;
            loading = true;
            // When loading fails, the defaults are applied instead; because loading is still true,
            // those defaults are not saved at this point.
            if (!Tools.LoadSettings(this))
            {
                SetAllDefaultsCmd.Execute(null);
            }
            // From here on, every real property change is written to disk.
            loading = false;
        }
    }




}
