using DXP;

namespace Melnotro.Vcs.SVN.Unicode
{
    /// <summary>
    /// The plug-in's live preferences, kept in the host's settings under Preferences\VersionControl,
    /// section "SVN". The single instance loads them the first time it is asked for.
    /// </summary>
    public class SVNPreferences
    {
        private const string SettingsKey = "#Preferences\\VersionControl";
        private const string SettingsSection = "SVN";
        private static SVNPreferences instance;

        public string SvnVersion { get; set; } = "1.9";

        public static SVNPreferences GetInstance()
        {
            if (instance == null)
            {
                instance = new SVNPreferences();
                instance.LoadFromIni(IClientHelper.GetOptionsManager(GlobalVars.Client).GetOptionsReader("#", SettingsKey), SettingsSection);
            }
            return instance;
        }

        public void LoadFromIni(IOptionsReader reader, string section)
        {
            SvnVersion = reader.ReadString(section, "SVNVersion", "1.9");
        }

        public void SaveToIni()
        {
            var writer = IClientHelper.GetOptionsManager(GlobalVars.Client).GetOptionsWriter("#", SettingsKey);
            writer.WriteString(SettingsSection, "SVNVersion", SvnVersion);
        }
    }
}
