namespace LorveTec.Properties
{
    /// <summary>
    /// The user-scoped settings of the window, kept by .NET's application settings.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsMenuExpanded
        {
            get { return ((bool)(this["IsMenuExpanded"])); }
            set { this["IsMenuExpanded"] = value; }
        }
    }
}
