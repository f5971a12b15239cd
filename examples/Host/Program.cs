// The start: a console program that does the host application's part for each job of the plug-in,
// over the stand-in client in the folder DXP under the user's application data (~/.config/DXP).
using System;
using System.IO;
using System.Linq;
using DXP;
using Melnotro.Vcs.SVN.Unicode;
using Melnotro.Vcs.SVN.Unicode.UI.Wpf;
using Melnotro.Vcs.SVN.Unicode.Utils;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Runs the one job named by the first argument and returns 0; with no argument or an
        /// unknown job it prints the usage and returns 2.
        /// </summary>
        public static int Main(string[] args)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DXP");
            // Must be set before any settings are read, because SVNPreferences.GetInstance loads
            // through GlobalVars.Client the first time it is called.
            GlobalVars.Client = new Client(folder);
            // The host gets the page from SVNOptionsForm.GetOptionsForm(); the WPF view can't be shown here.
            var page = new SvnOptionsViewModel();
            // One list serves two jobs: export, where the data manager fills it and the paths are
            // printed, and import, where the arguments fill it.
            var files = new Strings();
            switch (args.FirstOrDefault())
            {
                case "options":
                    // The job follows the dialog's order: fill the page from the settings, change
                    // it, ask whether it was modified, then apply it with GetStateControls.
                    page.SetStateControls();
                    if (args.Length > 1 && args[1] == "default")
                    {
                        page.SetDefaultState();
                    }
                    else if (args.Length > 1)
                    {
                        page.CurrentVersion = args[1];
                    }
                    foreach (var version in page.Versions)
                    {
                        Console.WriteLine("{0} {1}", version.IsChecked ? "(*)" : "( )", version.Caption);
                    }
                    Console.WriteLine("Modified: {0}", page.GetModified());
                    page.GetStateControls();
                    // GetInstance keeps one instance, so this prints the value held in memory
                    // after the apply, not a new read of the ini file.
                    Console.WriteLine("Applied. SVN version: {0}", SVNPreferences.GetInstance().SvnVersion);
                    return 0;
                case "export":
                    page.GetDataManager().SaveSettingsToFiles(files);
                    for (int i = 0; i < files.GetCount(); i++)
                    {
                        Console.WriteLine("Exported: {0}", files.GetItem(i));
                    }
                    return 0;
                case "import":
                    foreach (var file in args.Skip(1))
                    {
                        files.Add(Path.GetFullPath(file));
                    }
                    page.GetDataManager().LoadSettingsFromFiles(files, folder);
                    Console.WriteLine("SVN version: {0}", SVNPreferences.GetInstance().SvnVersion);
                    return 0;
                case "previous":
                    // The index picks a previous install; the client sorts their folder names
                    // ordinally, index 0 first, and gives an empty key for an index out of range.
                    page.GetDataManager().LoadSettingsFromPreviousVersion(int.Parse(args[1]));
                    Console.WriteLine("SVN version: {0}", SVNPreferences.GetInstance().SvnVersion);
                    return 0;
                case "migrate":
                    // Arguments 1 to 3 are the SVN URL, the Git repository and the project file;
                    // user and password are optional, and a missing one comes in as null and is
                    // left off the svn command line.
                    var connectionString = new SVNConnectionString { URL = args[1], UserName = args.ElementAtOrDefault(4), Password = args.ElementAtOrDefault(5) };
                    var projectFile = Path.GetFullPath(args[3]);
                    var gitProject = new GitVcsProject(Path.GetDirectoryName(projectFile));
                    SVNMigrateHelper.Migrate(gitProject, args[2], connectionString, projectFile);
                    Console.WriteLine("Git project's local path: {0}", gitProject.GetLocalProj());
                    return 0;
                default:
                    Console.Error.WriteLine("usage: Host options [VERSION|default] | export | import FILE... | previous INDEX | migrate SVN_URL GIT_REPOSITORY PROJECT_FILE [USER PASSWORD]");
                    return 2;
            }
        }
    }
}
