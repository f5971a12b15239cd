// Stand-in for the host application's SDK (DXP): what the host's preferences dialog calls on an
// options page and on its data manager, and the host's list of strings.
using System.Collections.Generic;

namespace DXP
{
    public interface OptionsForm
    {
        bool GetModified();
        void GetStateControls();
        void SetStateControls();
        int GetNotificationCode();
        void SetDefaultState();
        IOptionsFormDataManager GetDataManager();
    }

    public interface IOptionsFormDataManager
    {
        void SaveSettingsToFiles(IStrings settingsFiles);
        void LoadSettingsFromFiles(IStrings settingsFiles, string documentsInstallPath);
        void LoadSettingsFromPreviousVersion(int previousVersionIndex);
    }

    public abstract class OptionsFormDataManager : IOptionsFormDataManager
    {
        public void SaveSettingsToFiles(IStrings settingsFiles)
        {
            SaveSettingsToFilesImpl(settingsFiles);
        }

        public void LoadSettingsFromFiles(IStrings settingsFiles, string documentsInstallPath)
        {
            LoadSettingsFromFilesImpl(settingsFiles, documentsInstallPath);
        }

        public void LoadSettingsFromPreviousVersion(int previousVersionIndex)
        {
            LoadSettingsFromPreviousVersionImpl(previousVersionIndex);
        }

        protected abstract void SaveSettingsToFilesImpl(IStrings settingsFiles);
        protected abstract void LoadSettingsFromFilesImpl(IStrings settingsFiles, string documentsInstallPath);
        protected abstract void LoadSettingsFromPreviousVersionImpl(int previousVersionIndex);
    }

    public interface IStrings
    {
        void Add(string item);
        int GetCount();
        string GetItem(int index);
    }

    public class Strings : IStrings
    {
        private readonly List<string> items = new List<string>();

        public void Add(string item)
        {
            items.Add(item);
        }

        public int GetCount()
        {
            return items.Count;
        }

        public string GetItem(int index)
        {
            return items[index];
        }
    }
}
