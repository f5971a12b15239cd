// Stand-in for the host application's SDK (DXP): its VCS project interfaces, and the host's Git
// project, which here drives Debian's `git` in the project's local folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DXP
{
    public interface IVcsFileNames
    {
        void Add(string fileName);
        int GetCount();
        string GetItems(int index);
    }

    public class TVcsAddFlagSet
    {
    }

    /// <summary>
    /// Add, Delete and CheckoutProject return an empty string on success, else the error; Rename,
    /// Commit and CommitEx return 0 on success.
    /// </summary>
    public interface IVcsProject
    {
        string GetLocalProj();
        void SetLocalProj(string localProj);
        object DesignVault();
        string CheckoutProject(object vault, string repositoryPath, string localPath, string projectPath);
        string Add(IVcsFileNames fileNames, string comment, TVcsAddFlagSet flags);
        string Delete(IVcsFileNames fileNames);
        int Rename(string sourcePath, string targetPath);
        int Commit(IVcsFileNames fileNames, string message);
        int CommitEx(IVcsFileNames fileNames, long ticks, string author, string message);
    }

    public interface IGitVcsProject : IVcsProject
    {
        int Push();
    }

    /// <summary>
    /// The host's design vault is not rebuilt: DesignVault is null and CheckoutProject clones the
    /// repository path, a Git URL or folder. A commit commits the given files only: their contents
    /// on disk, or their removal.
    /// </summary>
    public class GitVcsProject : IGitVcsProject
    {
        private string localProj;

        public GitVcsProject(string localProj)
        {
            this.localProj = localProj;
        }

        public string GetLocalProj()
        {
            return localProj;
        }

        public void SetLocalProj(string localProj)
        {
            this.localProj = localProj;
        }

        public object DesignVault()
        {
            return null;
        }

        public string CheckoutProject(object vault, string repositoryPath, string localPath, string projectPath)
        {
            return Git(null, "clone", "-q", "--", repositoryPath, localPath);
        }

        public string Add(IVcsFileNames fileNames, string comment, TVcsAddFlagSet flags)
        {
            return Git(null, new[] { "add", "--" }.Concat(ToList(fileNames)).ToArray());
        }

        public string Delete(IVcsFileNames fileNames)
        {
            return Git(null, new[] { "rm", "-q", "--" }.Concat(ToList(fileNames)).ToArray());
        }

        public int Rename(string sourcePath, string targetPath)
        {
            // A source fetched from the server is not tracked yet; git mv needs it tracked.
            var error = Git(null, "add", "--", sourcePath);
            return ToCode(error == string.Empty ? Git(null, "mv", "--", sourcePath, targetPath) : error);
        }

        public int Commit(IVcsFileNames fileNames, string message)
        {
            return CommitEx(fileNames, DateTime.UtcNow.Ticks, Environment.UserName, message);
        }

        public int CommitEx(IVcsFileNames fileNames, long ticks, string author, string message)
        {
            var existingFiles = ToList(fileNames).Where(File.Exists).ToArray();
            var error = existingFiles.Length == 0 ? string.Empty : Git(null, new[] { "add", "--" }.Concat(existingFiles).ToArray());
            if (error != string.Empty)
            {
                return ToCode(error);
            }
            // git refuses a path that is neither on disk nor in HEAD, such as a rename's source
            // that was never committed.
            var paths = ToList(fileNames).Where(file => File.Exists(file) || Git(null, "cat-file", "-e", "HEAD:./" + file.Substring(localProj.Length).TrimStart('/')) == string.Empty);
            var seconds = (long)(new DateTime(ticks, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            var identity = new Dictionary<string, string>
            {
                { "GIT_AUTHOR_NAME", author }, { "GIT_AUTHOR_EMAIL", string.Empty }, { "GIT_AUTHOR_DATE", seconds + " +0000" },
                { "GIT_COMMITTER_NAME", author }, { "GIT_COMMITTER_EMAIL", string.Empty }, { "GIT_COMMITTER_DATE", seconds + " +0000" }
            };
            return ToCode(Git(identity, new[] { "commit", "-q", "--allow-empty", "--allow-empty-message", "--only", "-m", message ?? string.Empty, "--" }.Concat(paths).ToArray()));
        }

        public int Push()
        {
            return ToCode(Git(null, "push", "-q", "origin", "HEAD"));
        }

        private static IEnumerable<string> ToList(IVcsFileNames fileNames)
        {
            return Enumerable.Range(0, fileNames.GetCount()).Select(fileNames.GetItems);
        }

        private static int ToCode(string error)
        {
            return error == string.Empty ? 0 : 1;
        }

        /// <summary>
        /// Runs git in the local folder; returns an empty string on success, else git's error.
        /// </summary>
        private string Git(IDictionary<string, string> environment, params string[] args)
        {
            var startInfo = new ProcessStartInfo("git", string.Join(" ", args.Select(Quote)))
            {
                WorkingDirectory = Directory.Exists(localProj) ? localProj : Environment.CurrentDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var variable in environment ?? new Dictionary<string, string>())
            {
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;
            }
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? string.Empty : "git " + args[0] + " failed: " + error.Result.Trim();
            }
        }

        private static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
