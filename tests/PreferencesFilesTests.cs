using System.IO;
using DXP;
using Melnotro.Vcs.SVN.Unicode.UI.Wpf;
using Xunit;

namespace Melnotro.Vcs.SVN.Unicode.Tests
{
    public class PreferencesFilesTests : TestHost
    {
        private readonly IOptionsFormDataManager dataManager = new SvnOptionsViewModel().GetDataManager();

        [Fact]
        public void ExportWritesTheVersionFileAndListsItsRootedPath()
        {
            SVNPreferences.GetInstance().SvnVersion = "1.7";
            var files = new Strings();

            dataManager.SaveSettingsToFiles(files);

            Assert.Equal(1, files.GetCount());
            var file = files.GetItem(0);
            Assert.True(Path.IsPathRooted(file));
            Assert.Equal("DataManagement_VersionControl_SVN.ini", Path.GetFileName(file));
            Assert.Equal("1.7", new IniFileOptions(file).ReadString("SVN", "SVNVersion", null));
        }

        [Fact]
        public void ImportFindsTheFileByNameInAnyCaseAndChangesNothingWithoutIt()
        {
            var other = Path.Combine(Folder, "other.ini");
            var exported = Path.Combine(Folder, "dataManagement_versionControl_svn.INI");
            File.WriteAllText(other, "[SVN]\nSVNVersion=1.7\n");
            File.WriteAllText(exported, "[SVN]\nSVNVersion=1.8\n");
            var files = new Strings();
            files.Add(other);
            files.Add(exported);

            dataManager.LoadSettingsFromFiles(files, Folder);
            Assert.Equal("1.8", SVNPreferences.GetInstance().SvnVersion);
            Assert.Equal("1.8", ReadLiveSvnVersion());

            var withoutIt = new Strings();
            withoutIt.Add(other);
            dataManager.LoadSettingsFromFiles(withoutIt, Folder);
            Assert.Equal("1.8", SVNPreferences.GetInstance().SvnVersion);
            Assert.Equal("1.8", ReadLiveSvnVersion());
        }

        [Fact]
        public void PreviousInstallGivesItsSvnSectionAndAMissingOneChangesNothing()
        {
            var previous = Path.Combine(Folder, "Software", "Melnotro", "AppDXP", "20.1", "Preferences");
            Directory.CreateDirectory(previous);
            File.WriteAllText(Path.Combine(previous, "VersionControl.ini"), "[Other]\nSVNVersion=1.8\n[SVN]\nSVNVersion=1.7\n");
            SVNPreferences.GetInstance().SvnVersion = "1.9";

            dataManager.LoadSettingsFromPreviousVersion(0);
            Assert.Equal("1.7", ReadLiveSvnVersion());

            SVNPreferences.GetInstance().SvnVersion = "1.8";
            dataManager.LoadSettingsFromPreviousVersion(1);
            Assert.Equal("1.8", SVNPreferences.GetInstance().SvnVersion);
            Assert.Equal("1.7", ReadLiveSvnVersion());
        }
    }
}
