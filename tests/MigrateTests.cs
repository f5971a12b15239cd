/*
 * End-to-end tests of the SVN-to-Git migration that run real svnadmin, svn and git processes under
 * Folder. The constructor builds a fresh SVN repository, an empty bare Git repository and a
 * project folder with one project file. The tests then run SVNMigrateHelper.Migrate and read the
 * bare repository back with git. Migrate captures standard error, where the stub message box and
 * progress captions write, so the tests can check the messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DXP;
using Melnotro.Vcs.SVN.Unicode.Utils;
using Xunit;

namespace Melnotro.Vcs.SVN.Unicode.Tests
{
    public class MigrateTests : TestHost
    {
        private readonly string svnUrl;
        private readonly string gitRepository;
        private readonly string projectFile;
        private readonly GitVcsProject gitProject;

        public MigrateTests()
        {
            svnUrl = new Uri(Path.Combine(Folder, "svn")).AbsoluteUri;
            gitRepository = Path.Combine(Folder, "git.git");
            projectFile = Path.Combine(Folder, "project", "Board.PrjPcb");
            Run(Folder, "svnadmin", "create svn");
            Run(Folder, "git", "init -q --bare git.git");
            Directory.CreateDirectory(Path.GetDirectoryName(projectFile));
            File.WriteAllText(projectFile, "project");
            // The local path starts as the project folder; each test checks that it is still that
            // folder afterwards.
            gitProject = new GitVcsProject(Path.GetDirectoryName(projectFile));
        }

        private string Svn(string arguments, string author)
        {
            // The author given with --username is recorded on each commit, and the test reads it
            // back as svn:author.
            return Run(Folder, "svn", arguments + " -q --username " + author);
        }

        private void Write(string relativePath, string text)
        {
            var path = Path.Combine(Folder, "wc", relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private string Migrate(string url, string repository)
        {
            var error = new StringWriter();
            var standardError = Console.Error;
            // Standard error is restored in finally even if Migrate throws, so later tests write
            // to the real stream again.
            Console.SetError(error);
            try
            {
                SVNMigrateHelper.Migrate(gitProject, repository, new SVNConnectionString { URL = url }, projectFile);
            }
            finally
            {
                Console.SetError(standardError);
            }
            return error.ToString();
        }

        [Fact(Timeout = 60000)]
        public async Task MigrateReplaysEachRevisionFollowsTheMovedFolderAndPushes()
        {
            // Revisions: 1 creates Board, 2 adds sub/a.txt, sub/b.txt, c.txt and docs, 3 changes
            // a.txt and moves docs to doc, 4 renames b.txt to d.txt, 5 deletes c.txt, 6 moves
            // Board to Board2, 7 changes d.txt.
            Svn("mkdir -m create " + svnUrl + "/Board", "alice");
            Svn("checkout " + svnUrl + "/Board wc", "alice");
            Write("sub/a.txt", "a1");
            Write("sub/b.txt", "b1");
            Write("c.txt", "c1");
            Svn("add wc/sub wc/c.txt", "alice");
            Svn("mkdir wc/docs", "alice");
            Svn("commit -m add wc", "alice");
            Write("sub/a.txt", "a2");
            Svn("move wc/docs wc/doc", "bob");
            Svn("commit -m modify wc", "bob");
            Svn("move wc/sub/b.txt wc/sub/d.txt", "bob");
            Svn("commit -m rename wc", "bob");
            Svn("delete wc/c.txt", "alice");
            Svn("commit -m delete wc", "alice");
            Svn("move -m move " + svnUrl + "/Board " + svnUrl + "/Board2", "bob");
            Svn("switch " + svnUrl + "/Board2 wc", "bob");
            Write("sub/d.txt", "d2");
            Svn("commit -m after-move wc", "alice");

            // The migration runs in Task.Run so the test is async, since xUnit applies Timeout
            // only to async tests.
            var error = await Task.Run(() => Migrate(svnUrl + "/Board2", gitRepository));

            Assert.DoesNotContain("Error", error);
            Assert.Equal(Path.GetDirectoryName(projectFile), gitProject.GetLocalProj());
            Func<int, string, string> revisionProperty = (revision, name) => Run(Folder, "svn", "propget --revprop -r " + revision + " " + name + " " + svnUrl).Trim();
            // Revisions 1 and 6 only create or move the project folder and are expected to leave
            // no commit; each other revision gives author|Unix seconds|message, matching git's
            // %an|%at|%s.
            var expected = new[] { 2, 3, 4, 5, 7 }.Select(revision => revisionProperty(revision, "svn:author") + "|" +
                DateTimeOffset.Parse(revisionProperty(revision, "svn:date")).ToUnixTimeSeconds() + "|" + revisionProperty(revision, "svn:log"));
            var history = Run(gitRepository, "git", "log --reverse --format=%an|%at|%s").Trim().Split('\n');
            // For the sixth, final commit only the subject is compared, because its author and
            // time do not come from SVN.
            Assert.Equal(expected.Concat(new[] { "Project was moved to the native VCS repository (Versioned Storage)." }),
                         history.Select((line, index) => index < 5 ? line : line.Split('|')[2]));
            // With six commits, HEAD~3 is revision 4; empty folders such as doc are absent because
            // git stores no folders.
            Assert.Equal("c.txt\nsub/a.txt\nsub/d.txt\n", Run(gitRepository, "git", "ls-tree -r --name-only HEAD~3"));
            Assert.Equal("Board.PrjPcb\nsub/a.txt\nsub/d.txt\n", Run(gitRepository, "git", "ls-tree -r --name-only HEAD"));
            Assert.Equal("a2", Run(gitRepository, "git", "show HEAD:sub/a.txt"));
            Assert.Equal("d2", Run(gitRepository, "git", "show HEAD:sub/d.txt"));
            Assert.Equal("project", Run(gitRepository, "git", "show HEAD:Board.PrjPcb"));
        }

        [Fact]
        public void MissingSvnUrlOrFailedCheckoutShowsAnErrorAndLeavesTheProject()
        {
            // First case: an SVN URL that does not exist must report an SVN error.
            Assert.Contains("SVN Error", Migrate(svnUrl + "/Missing", gitRepository));
            Assert.Equal(Path.GetDirectoryName(projectFile), gitProject.GetLocalProj());

            Svn("mkdir -m create " + svnUrl + "/Board", "alice");
            // Second case: a missing Git repository must report a Git error, and nothing may have
            // been pushed to the real bare repository.
            Assert.Contains("GIT Error", Migrate(svnUrl + "/Board", Path.Combine(Folder, "missing.git")));
            Assert.Equal(Path.GetDirectoryName(projectFile), gitProject.GetLocalProj());
            Assert.Equal(string.Empty, Run(gitRepository, "git", "for-each-ref"));

            // A pre-receive hook that exits 1 makes the server reject every push.
            File.WriteAllText(Path.Combine(gitRepository, "hooks", "pre-receive"), "#!/bin/sh\nexit 1\n");
            Run(Folder, "chmod", "+x git.git/hooks/pre-receive");
            Assert.Contains("Push failed", Migrate(svnUrl + "/Board", gitRepository));
            Assert.Equal(Path.GetDirectoryName(projectFile), gitProject.GetLocalProj());
        }

        [Fact]
        public void RepositoryFilesLeaveOutTheReservedFolder()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "repo", "project", "deep"));
            Directory.CreateDirectory(Path.Combine(Folder, "repo", ".git"));
            File.WriteAllText(Path.Combine(Folder, "repo", "top.txt"), "");
            File.WriteAllText(Path.Combine(Folder, "repo", "project", "deep", "file.txt"), "");
            File.WriteAllText(Path.Combine(Folder, "repo", ".git", "config"), "");

            // The reserved folder and everything in it are left out; top-level files are expected
            // before nested ones.
            var files = SVNMigrateHelper.GetFilesInRepositoryFolder(Path.Combine(Folder, "repo"), ".git");

            // Paths are made relative and use forward slashes, so the comparison holds on any
            // platform.
            Assert.Equal(new[] { "top.txt", "project/deep/file.txt" },
                         files.Select(file => file.Substring(Path.Combine(Folder, "repo").Length + 1).Replace('\\', '/')));
        }

        [Fact]
        public void FileNamesComeBackInTheirOrder()
        {
            var factory = new SVNVcsFileNamesFactory();

            // The names must come back in insertion order, not sorted.
            Assert.Equal(new[] { "b", "a", "c" }, factory.ConvertToStringList(factory.CreateFromFileNames(new[] { "b", "a", "c" })));
            Assert.Equal(new[] { "x" }, factory.ConvertToStringList(factory.CreateFromSingleFileName("x")));
        }
    }
}
