/*
 * Backs the SVN options page: a WPF user control whose data context is a view model offering three
 * SVN versions as checkable items. The view model turns the checked item into a version string
 * through CurrentVersion. Its overrides load that string from SVNPreferences, save it back, and
 * report the page as modified when it differs from the stored value. The host reaches the view
 * model through GetOptionsForm.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Melnotro.Controls.Wpf.Dialogs;
using DXP;

namespace Melnotro.Vcs.SVN.Unicode.UI.Wpf
{
    /// <summary>
    /// Interaction logic for SVNOptionsForm.xaml
    /// </summary>
    public partial class SVNOptionsForm : UserControl
    {
        private Common.UI.WpfOptionsForm optionsForm;
        public SVNOptionsForm()
        {
            InitializeComponent();
            // The view model is created and handed the control before it becomes the data context,
            // so bindings see a view model that already knows its view.
            optionsForm = new SvnOptionsViewModel();
            optionsForm.SetView(this);
            DataContext = optionsForm;
        }

        public OptionsForm GetOptionsForm()
        {
            return optionsForm;
        }
    }

    public class SvnVersionViewModel : ViewModelBase
    {
        public string Caption { get; set; }

        public string Id { get; set; }

        private bool isChecked = false;
        /// <summary>
        /// Raises PropertyChanged on every set, even with an unchanged value, so each item bound to
        /// it refreshes after SelectVersion.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }

    public class SvnOptionsViewModel : Common.UI.WpfOptionsForm
    {
        public SvnVersionViewModel[] Versions { get; }
        public SvnOptionsViewModel()
        {
            // 1.9 starts checked, matching the fallback in GetVersion and the default in
            // SetDefaultStateImpl.
            Versions = new SvnVersionViewModel[] {
                new SvnVersionViewModel() {
                    Id = "1.9",
                    Caption = "1.9 (Recommended)",
                    IsChecked = true
                },
                new SvnVersionViewModel() {
                    Id = "1.8",
                    Caption = "1.8"
                },
                new SvnVersionViewModel() {
                    Id = "1.7",
                    Caption = "1.7"
                }
            };
        }
        protected override IOptionsFormDataManager CreateDataManager()
        {
            return new SvnOptionsFormDataManager();
        }

        private void SelectVersion(string versionId)
        {
            foreach (var version in Versions)
            {
                // Ordinal, case-sensitive match. An unknown id leaves every item unchecked, and
                // GetVersion then reports 1.9.
                version.IsChecked = string.Equals(version.Id, versionId);
            }
        }

        private string GetVersion()
        {
            var checkedVersion = Versions.FirstOrDefault(version => version.IsChecked);
            // The first checked item wins; with none checked the result is 1.9.
            return checkedVersion == null ? "1.9" : checkedVersion.Id;
        }

        public string CurrentVersion
        {
            get
            {
                return GetVersion();
            }
            set
            {
                SelectVersion(value);
            }
        }

        #region Overrides
        protected override bool GetModifiedImpl()
        {
            // Case-insensitive compare, so a stored value differing only in case does not count as
            // a change.
            return !string.Equals(GetVersion(), SVNPreferences.GetInstance().SvnVersion, StringComparison.OrdinalIgnoreCase);
        }

        protected override void GetStateControlsImpl()
        {
            // Applying the page also writes the ini file immediately.
            SVNPreferences.GetInstance().SvnVersion = GetVersion();
            SVNPreferences.GetInstance().SaveToIni();
        }

        protected override void SetStateControlsImpl()
        {
            // The setter checks the item whose Id equals the stored version and unchecks the rest.
            CurrentVersion = SVNPreferences.GetInstance().SvnVersion;
        }

        protected override int GetNotificationCodeImpl()
        {
            return -1;
        }

        protected override void SetDefaultStateImpl()
        {
            CurrentVersion = "1.9";
        }
        #endregion
    }
}
