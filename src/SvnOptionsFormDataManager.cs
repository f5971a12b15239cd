/*
 * Exports, imports and migrates the one SVN preference, the SVN version string, for the options
 * framework this class derives from. Saving writes the current version into an ini file in the
 * client's export-preferences folder and adds that path to the caller's list. Loading looks for
 * the same file name in the given list and stores its value in SVNPreferences. Migrating reads the
 * SVN section from a previous installation's version control settings. Both import paths end with
 * SaveToIni, so the imported value is persisted at once.
 */
using System;
using System.IO;
using System.Linq;
using DXP;

namespace Melnotro.Vcs.SVN.Unicode
{
    internal class SvnOptionsFormDataManager : OptionsFormDataManager
    {
        /// <summary>
        /// Save writes this file name and load matches on it, so export and import stay paired.
        /// </summary>
        private const string PreferencesFileName = "DataManagement_VersionControl_SVN.ini";

        protected override void SaveSettingsToFilesImpl(IStrings settingsFiles)
        {
            var localPreferencesFilePath = Path.Combine(IClientHelper.GetClientAPI(GlobalVars.Client).SpecialFolder_ExportPreferences(), PreferencesFileName);
            var writer = IClientHelper.GetOptionsManager(GlobalVars.Client).GetOptionsWriter_ForIniFile(localPreferencesFilePath);
            var svnVersion = SVNPreferences.GetInstance().SvnVersion;
            writer.WriteString("SVN", "SVNVersion", svnVersion);

            // The path is added only when it is rooted and the file exists after writing, so the
            // exported list never names a missing file.
            if (Path.IsPathRooted(localPreferencesFilePath) && File.Exists(localPreferencesFilePath))
            {
                settingsFiles.Add(localPreferencesFilePath);
            }
        }

        protected override void LoadSettingsFromFilesImpl(IStrings settingsFiles, string documentsInstallPath)
        {
            // Matches by file name only and ignores case, so the file is found wherever the
            // exported set places it; if it is absent this is null and nothing is imported.
            string preferencesFilePath = Enumerable.Range(0, settingsFiles.GetCount())
                                                .Select(settingsFiles.GetItem)
                                                .FirstOrDefault(s => string.Equals(Path.GetFileName(s), PreferencesFileName, StringComparison.OrdinalIgnoreCase));
            if (preferencesFilePath == null)
            {
                return;
            }

            var reader = IClientHelper.GetOptionsManager(GlobalVars.Client).GetOptionsReader_FromIniFile(preferencesFilePath);
            // A missing key gives 1.9, the same default the options view model uses.
            var svnVersion = reader.ReadString("SVN", "SVNVersion", "1.9");
            SVNPreferences.GetInstance().SvnVersion = svnVersion;
            SVNPreferences.GetInstance().SaveToIni();
        }

        protected override void LoadSettingsFromPreviousVersionImpl(int previousVersionIndex)
        {
            // 1. find a previous version
            var prevSettings = IClientHelper.GetClientAPI(GlobalVars.Client).GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(previousVersionIndex);
            // Empty means no settings exist for that previous version index, so nothing is
            // migrated.
            if (string.IsNullOrEmpty(prevSettings))
            {
                return;
            }
            // Appends the subkey that holds the version control preferences of that installation.
            prevSettings += "\\Preferences\\VersionControl";

            // 2. load from options
            var optionsReader = IClientHelper.GetOptionsManager(GlobalVars.Client).GetOptionsReader("#", "#" + prevSettings);
            SVNPreferences.GetInstance().LoadFromIni(optionsReader, "SVN");
            SVNPreferences.GetInstance().SaveToIni();
        }

    }
}
