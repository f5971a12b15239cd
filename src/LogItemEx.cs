using System;
using System.Collections.Generic;

namespace Melnotro.Vcs.SVN.Unicode
{
    public enum ChangeAction
    {
        Add,
        Delete,
        Modify,
        Replace
    }

    /// <summary>
    /// One changed path of a revision. Paths are relative to the repository root, as "/a/b.txt".
    /// </summary>
    public class ChangePath
    {
        public string Path { get; set; }
        public ChangeAction Action { get; set; }
        public string CopyFromPath { get; set; }
        public long CopyFromRevision { get; set; }
    }

    /// <summary>
    /// One revision of the log, its changed paths split into files and folders. Time is in UTC.
    /// </summary>
    public class LogItemEx
    {
        public long Revision { get; set; }
        public string Author { get; set; }
        public DateTime Time { get; set; }
        public string LogMessage { get; set; }
        public List<ChangePath> ChangeFiles { get; set; }
        public List<ChangePath> ChangeFolders { get; set; }
    }
}
