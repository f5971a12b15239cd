using DXP;

namespace Melnotro.Vcs.SVN.Unicode.Common.UI
{
    /// <summary>
    /// Base of the plug-in's WPF options pages. The host calls a page through DXP.OptionsForm, and
    /// each call runs the page's matching ...Impl method. The view is kept as an object, so a page
    /// loads where WPF is absent.
    /// </summary>
    public abstract class WpfOptionsForm : OptionsForm
    {
        private IOptionsFormDataManager dataManager;

        public object View { get; private set; }

        public void SetView(object view)
        {
            View = view;
        }

        public bool GetModified()
        {
            return GetModifiedImpl();
        }

        public void GetStateControls()
        {
            GetStateControlsImpl();
        }

        public void SetStateControls()
        {
            SetStateControlsImpl();
        }

        public int GetNotificationCode()
        {
            return GetNotificationCodeImpl();
        }

        public void SetDefaultState()
        {
            SetDefaultStateImpl();
        }

        public IOptionsFormDataManager GetDataManager()
        {
            if (dataManager == null)
            {
                dataManager = CreateDataManager();
            }
            return dataManager;
        }

        protected abstract IOptionsFormDataManager CreateDataManager();
        protected abstract bool GetModifiedImpl();
        protected abstract void GetStateControlsImpl();
        protected abstract void SetStateControlsImpl();
        protected abstract int GetNotificationCodeImpl();
        protected abstract void SetDefaultStateImpl();
    }
}
