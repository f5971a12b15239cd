/*
 * Drives the svn command-line client for log, export and info, and turns the XML log into
 * LogItemEx records. The credentials live in two fields that RunSvn appends to every command, so
 * on a new instance GetLogEx has to run before export or info can authenticate. Each call starts
 * one svn process and waits for it to exit; exit code zero counts as success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Melnotro.Vcs.SVN.Unicode
{
    /// <summary>
    /// Reaches Subversion through its command-line client `svn`, never asking on the console. The
    /// credentials given to GetLogEx are used for the later calls as well.
    /// </summary>
    public class SharpSVNProxy
    {
        private string userName;
        private string password;

        public bool GetLogEx(Uri url, string userName, string password, out ICollection<LogItemEx> logItems, out string errMsg)
        {
            this.userName = userName;
            this.password = password;
            logItems = null;
            // On failure logItems stays null and errMsg holds svn's trimmed standard error.
            if (!RunSvn(out var output, out errMsg, "log", "--xml", "--verbose", url.AbsoluteUri))
            {
                return false;
            }
            logItems = XDocument.Parse(output).Root.Elements("logentry").Select(ToLogItem).ToList();
            return true;
        }

        public bool ExtractRevisionEx(string url, int revision, string targetPath)
        {
            // The @revision peg names the path as it was in that revision, so a folder moved later
            // still resolves; errors are dropped and only the result is returned.
            return RunSvn(out _, out _, "export", "-q", "--force", url + "@" + revision, targetPath);
        }

        public Uri GetRepositoryRoot(string url)
        {
            // If svn fails, the output is empty and new Uri throws.
            RunSvn(out var output, out _, "info", "--show-item", "repos-root-url", url);
            return new Uri(output.Trim());
        }

        private static LogItemEx ToLogItem(XElement entry)
        {
            var paths = entry.Elements("paths").Elements("path").ToList();
            return new LogItemEx
            {
                Revision = (long)entry.Attribute("revision"),
                Author = (string)entry.Element("author"),
                Time = (DateTime)entry.Element("date"),
                LogMessage = (string)entry.Element("msg"),
                ChangeFiles = paths.Where(path => (string)path.Attribute("kind") != "dir").Select(ToChangePath).ToList(),
                ChangeFolders = paths.Where(path => (string)path.Attribute("kind") == "dir").Select(ToChangePath).ToList()
            };
        }

        private static ChangePath ToChangePath(XElement path)
        {
            return new ChangePath
            {
                Path = path.Value,
                Action = ToChangeAction((string)path.Attribute("action")),
                CopyFromPath = (string)path.Attribute("copyfrom-path"),
                CopyFromRevision = (long?)path.Attribute("copyfrom-rev") ?? 0
            };
        }

        private static ChangeAction ToChangeAction(string action)
        {
            // svn writes A, D, M or R; M and any other letter become Modify.
            switch (action)
            {
                case "A":
                    return ChangeAction.Add;
                case "D":
                    return ChangeAction.Delete;
                case "R":
                    return ChangeAction.Replace;
                default:
                    return ChangeAction.Modify;
            }
        }

        private bool RunSvn(out string output, out string error, params string[] args)
        {
            // --non-interactive keeps svn from prompting; credentials are added only when
            // non-empty.
            var allArgs = args.Concat(new[] { "--non-interactive" }).ToList();
            if (!string.IsNullOrEmpty(userName))
            {
                allArgs.AddRange(new[] { "--username", userName });
            }
            if (!string.IsNullOrEmpty(password))
            {
                allArgs.AddRange(new[] { "--password", password });
            }
            var startInfo = new ProcessStartInfo("svn", string.Join(" ", allArgs.Select(Quote)))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (var process = Process.Start(startInfo))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so neither pipe can fill up and stall svn.
                var errorText = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                error = errorText.Result.Trim();
                return process.ExitCode == 0;
            }
        }

        private static string Quote(string arg)
        {
            // Backslashes are escaped first, so the backslash added before a quote is not doubled:
            // a"b becomes "a\"b".
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
