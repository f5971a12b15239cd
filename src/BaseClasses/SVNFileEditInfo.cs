/*
 * Holds the revision, author and time of a file's local and of its remote state, with both times
 * turned from UTC into local time.
 */
using System;

namespace Melnotro.Vcs.SVN.Unicode.BaseClasses
{
    public class SVNFileEditInfo
    {
        public long LocalRevision { get; private set; }
        public string LocalAuthor { get; private set; }
        public DateTime LocalDateTime { get; private set; }
        public long RemoteRevision { get; private set; }
        public string RemoteAuthor { get; private set; }
        public DateTime RemoteDateTime { get; private set; }

        public SVNFileEditInfo(long localRevision, string localAuthor, DateTime localUtcDateTime,
                               long remoteRevision, string remoteAuthor, DateTime remoteUtcDateTime)
        {
            LocalRevision = localRevision;
            LocalAuthor = localAuthor;
            // DateTime.MinValue passes through unchanged, so an unknown time stays recognisable as
            // MinValue; any other value is converted from UTC to local time.
            LocalDateTime = localUtcDateTime == DateTime.MinValue ? localUtcDateTime : localUtcDateTime.ToLocalTime();
            RemoteRevision = remoteRevision;
            RemoteAuthor = remoteAuthor;
            RemoteDateTime = remoteUtcDateTime == DateTime.MinValue ? remoteUtcDateTime : remoteUtcDateTime.ToLocalTime();
        }
    }
}
