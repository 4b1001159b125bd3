namespace LorveTec.ViewModels
{
    /// <summary>
    /// What the modules share: the settings and the PostgreSQL server explorer.
    /// </summary>
    public class Controller
    {
        public Controller()
        {
            Settings = new SettingsViewModel(this);
        }

        public SettingsViewModel Settings { get; }

        public ServerExplorerContext GLStructure { get; } = new ServerExplorerContext();
    }
}
