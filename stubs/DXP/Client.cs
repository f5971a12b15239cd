// Stand-in for the host application's SDK (DXP): the client, its API and its options manager.
// The host is not rebuilt; this client keeps its settings as ini files in one folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser;
using IniParser.Model;

namespace DXP
{
    public interface IClient
    {
    }

    public static class GlobalVars
    {
        public static IClient Client;
    }

    public interface IClientAPI
    {
        string SpecialFolder_ExportPreferences();
        string GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(int index);
    }

    public interface IOptionsReader
    {
        string ReadString(string section, string key, string defaultValue);
    }

    public interface IOptionsWriter
    {
        void WriteString(string section, string key, string value);
    }

    public interface IOptionsManager
    {
        IOptionsWriter GetOptionsWriter_ForIniFile(string path);
        IOptionsReader GetOptionsReader_FromIniFile(string path);
        IOptionsReader GetOptionsReader(string storage, string key);
        IOptionsWriter GetOptionsWriter(string storage, string key);
    }

    public static class IClientHelper
    {
        public static IClientAPI GetClientAPI(IClient client)
        {
            return (IClientAPI)client;
        }

        public static IOptionsManager GetOptionsManager(IClient client)
        {
            return (IOptionsManager)client;
        }
    }

    /// <summary>
    /// The client over a folder. Exports go to ExportPreferences/. A settings key such as
    /// "#Preferences\VersionControl" is the ini file Preferences/VersionControl.ini; storage "#",
    /// the host's own settings, is the only storage there is. Previous installs are the folders
    /// under Software/Melnotro/AppDXP/, index 0 first in ordinal name order.
    /// </summary>
    public class Client : IClient, IClientAPI, IOptionsManager
    {
        private const string PreviousInstallsKey = @"Software\Melnotro\AppDXP";
        private readonly string folder;

        public Client(string folder)
        {
            this.folder = folder;
        }

        public string SpecialFolder_ExportPreferences()
        {
            return Path.Combine(folder, "ExportPreferences");
        }

        public string GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(int index)
        {
            var installsFolder = KeyToPath(PreviousInstallsKey);
            var installs = Directory.Exists(installsFolder)
                ? Directory.GetDirectories(installsFolder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToList()
                : new List<string>();
            return index >= 0 && index < installs.Count ? PreviousInstallsKey + "\\" + installs[index] : string.Empty;
        }

        public IOptionsWriter GetOptionsWriter_ForIniFile(string path)
        {
            return new IniFileOptions(path);
        }

        public IOptionsReader GetOptionsReader_FromIniFile(string path)
        {
            return new IniFileOptions(path);
        }

        public IOptionsReader GetOptionsReader(string storage, string key)
        {
            return new IniFileOptions(KeyToPath(key) + ".ini");
        }

        public IOptionsWriter GetOptionsWriter(string storage, string key)
        {
            return new IniFileOptions(KeyToPath(key) + ".ini");
        }

        private string KeyToPath(string key)
        {
            return Path.Combine(folder, key.TrimStart('#').Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    /// <summary>
    /// Reads and writes one ini file. A null or missing file reads as the defaults; each write
    /// saves the file at once.
    /// </summary>
    public class IniFileOptions : IOptionsReader, IOptionsWriter
    {
        private readonly string path;

        public IniFileOptions(string path)
        {
            this.path = path;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            if (path == null || !File.Exists(path))
            {
                return defaultValue;
            }
            return new FileIniDataParser().ReadFile(path)[section]?[key] ?? defaultValue;
        }

        public void WriteString(string section, string key, string value)
        {
            var parser = new FileIniDataParser();
            var data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            data.Sections.AddSection(section);
            data[section][key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            parser.WriteFile(path, data);
        }
    }
}
