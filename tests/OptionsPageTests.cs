using System.Linq;
using DXP;
using Melnotro.Vcs.SVN.Unicode.UI.Wpf;
using Xunit;

namespace Melnotro.Vcs.SVN.Unicode.Tests
{
    public class OptionsPageTests : TestHost
    {
        private static string[] CheckedIds(SvnOptionsViewModel page)
        {
            return page.Versions.Where(version => version.IsChecked).Select(version => version.Id).ToArray();
        }

        [Fact]
        public void PageLoadsSelectsAppliesAndResets()
        {
            SVNPreferences.GetInstance().SvnVersion = "1.8";
            var page = new SvnOptionsViewModel();
            OptionsForm form = page;

            form.SetStateControls();
            Assert.Equal(new[] { "1.8" }, CheckedIds(page));
            Assert.False(form.GetModified());

            page.CurrentVersion = "1.7";
            Assert.Equal(new[] { "1.7" }, CheckedIds(page));
            Assert.True(form.GetModified());

            form.GetStateControls();
            Assert.Equal("1.7", ReadLiveSvnVersion());
            Assert.False(form.GetModified());

            form.SetDefaultState();
            Assert.Equal(new[] { "1.9" }, CheckedIds(page));
        }

        [Fact]
        public void SavedVersionThatIsNoEntryChecksNothingAndApplies19()
        {
            SVNPreferences.GetInstance().SvnVersion = "2.0";
            OptionsForm form = new SvnOptionsViewModel();

            form.SetStateControls();
            Assert.Empty(CheckedIds((SvnOptionsViewModel)form));

            form.GetStateControls();
            Assert.Equal("1.9", SVNPreferences.GetInstance().SvnVersion);
            Assert.Equal("1.9", ReadLiveSvnVersion());
        }
    }
}
