/*
 * Replays the history of an SVN folder into a Git project as one commit per revision, then commits
 * the project file and pushes. Migrate fetches the log, checks the target out into a fresh
 * temporary folder, points the project's local path there and walks the revisions oldest first.
 * ProcessLogItem downloads each changed file at its revision, mirrors adds, deletes, moves and
 * folder deletions, and commits with the revision's time, author and message. The tracked SVN
 * subfolder is carried from each revision to the next, because moving the project folder changes
 * where its files live. Any failure shows an error box and returns false, which ends the run.
 */
using DXP;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Melnotro.Controls.Wpf;
using Melnotro.Vcs.Common.Classes;

namespace Melnotro.Vcs.SVN.Unicode.Utils
{
    public static class SVNMigrateHelper
    {
        /// <summary>
        /// Collects the folder's top-level files plus every file at any depth in each subfolder,
        /// except a subfolder whose name equals reservedFolder; nothing inside that one is listed.
        /// </summary>
        public static List<string> GetFilesInRepositoryFolder(string repositoryFolder, string reservedFolder)
        {
            var resultFiles = new List<string>();
            foreach (var file in Directory.GetFiles(repositoryFolder, "*", SearchOption.TopDirectoryOnly))
            {
                resultFiles.Add(file);
            }

            // The name comparison uses != on strings, so it is ordinal and case-sensitive.
            foreach (var directory in Directory.GetDirectories(repositoryFolder, "*", SearchOption.TopDirectoryOnly)
                                                .Where(dir => Path.GetFileName(dir) != reservedFolder))
            {
                // project folder - all files have to be added
                foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
                {
                    resultFiles.Add(file);
                }
            }
            return resultFiles;
        }

        /// <summary>
        /// The target project's local path is pointed at the temporary copy during the run. Every
        /// early return after that must restore it.
        /// </summary>
        public static void Migrate(IGitVcsProject targetVcsProject, string targetRepositoryPath, SVNConnectionString connectionString, string originalProjectFile)
        {
            // Null means the log call failed or returned no entries; the error has already been
            // shown.
            var logItems = GetLogItems(connectionString);
            if (logItems == null)
            {
                return;
            }

            // A new GUID-named folder per run keeps runs apart; the checkout goes into its target
            // subfolder, and the whole GUID folder is removed at the end.
            var targetTmpLocalRootWorkingCopyPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var targetTmpWorkingCopyPath = Path.Combine(targetTmpLocalRootWorkingCopyPath, "target");
            RecreateFolder(targetTmpWorkingCopyPath);

            var originalTargetLocalProj = targetVcsProject.GetLocalProj();
            targetVcsProject.SetLocalProj(targetTmpWorkingCopyPath);

            // working copy for new project: download project
            if (!CheckoutTargetVcsProject(targetVcsProject, targetRepositoryPath, targetTmpWorkingCopyPath))
            {
                targetVcsProject.SetLocalProj(originalTargetLocalProj);
                return;
            }

            var targetCopyDotVcsFolderPath = Path.Combine(targetTmpWorkingCopyPath, ".git");
            var targetOriginalDotVcsFolderPath = Path.Combine(originalTargetLocalProj, ".git");

            // A missing .git folder means the checkout did not produce a Git working copy, so no
            // history can be committed there.
            if (!Directory.Exists(targetCopyDotVcsFolderPath))
            {
                MessageBox.ShowError("Can not locate temporary repository.", "GIT Error");
                targetVcsProject.SetLocalProj(originalTargetLocalProj);
                return;
            }

            var targetUrl = connectionString.ExportTo_URL(string.Empty); //ie: http://server/repository/some/folder
            var repositoryRootUrl = GetRepositoryRoot(connectionString, targetUrl).AbsoluteUri.TrimEnd('/');

            var currentSubfolder = Regex.Replace(targetUrl, Regex.Escape(repositoryRootUrl), string.Empty, RegexOptions.IgnoreCase);
            // Replaces the folder's current path with the path it had at the oldest revision, so
            // early revisions are matched under their old location.
            currentSubfolder = GetInitialSubfolder(logItems, currentSubfolder);

            // Oldest first, so each commit builds on the state left by the previous revision.
            var logItemsExSorted = logItems.OrderBy(item => item.Revision).ToList();

            DXP.Utils.PercentInit("Processing history...", logItemsExSorted.Count);
            foreach (var logItem in logItemsExSorted)
            {
                // The subfolder goes in and comes back out, so a move of the project folder in one
                // revision is followed by all later revisions.
                if (!ProcessLogItem(targetVcsProject, connectionString, logItem, targetTmpWorkingCopyPath, repositoryRootUrl, currentSubfolder, out currentSubfolder))
                {
                    // The progress bar is closed before returning so it does not stay open after
                    // the error.
                    DXP.Utils.PercentFinish();
                    targetVcsProject.SetLocalProj(originalTargetLocalProj);
                    return;
                }
                DXP.Utils.PercentUpdate();
            }

            DXP.Utils.PercentFinish();
            DXP.Utils.PercentBeginUndeterminedOperation("Finishing...");

            // When this fails, the temporary folder is kept.
            if (!DoFinalCommitProjectFile(targetVcsProject, originalProjectFile, targetTmpWorkingCopyPath))
            {
                DXP.Utils.PercentEndUndeterminedOperation();
                targetVcsProject.SetLocalProj(originalTargetLocalProj);
                return;
            }

            // The local path is restored before the temporary folder is deleted.
            targetVcsProject.SetLocalProj(originalTargetLocalProj);

            RemoveFolderRecursive(targetTmpLocalRootWorkingCopyPath);

            DXP.Utils.PercentEndUndeterminedOperation();
        }

        /// <summary>
        /// Both failure paths close the progress indicator before the message box and return null.
        /// </summary>
        private static ICollection<LogItemEx> GetLogItems(SVNConnectionString connectionString)
        {
            DXP.Utils.PercentBeginUndeterminedOperation("Getting SVN history...");
            if (!connectionString.SharpSVNProxy.GetLogEx(new Uri(connectionString.ExportTo_URL(string.Empty)),
                                                            connectionString.UserName,
                                                            connectionString.Password,
                                                            out var logItems,
                                                            out var errMsg))
            {
                DXP.Utils.PercentEndUndeterminedOperation();
                MessageBox.ShowError(errMsg, "SVN Error");
                return null;
            }

            DXP.Utils.PercentEndUndeterminedOperation();

            if (logItems == null || logItems.Count == 0)
            {
                MessageBox.ShowError("No history items found.", "SVN Error");
                return null;
            }

            return logItems;
        }

        /// <summary>
        /// A non-empty string from CheckoutProject is its error text; null or empty counts as
        /// success.
        /// </summary>
        private static bool CheckoutTargetVcsProject(IVcsProject targetVcsProject, string targetRepositoryPath, string targetTmpWorkingCopyPath)
        {
            DXP.Utils.PercentBeginUndeterminedOperation("Getting GIT project...");
            var error = targetVcsProject.CheckoutProject(targetVcsProject.DesignVault(), targetRepositoryPath, targetTmpWorkingCopyPath, targetRepositoryPath);
            var checkoutFailed = !string.IsNullOrEmpty(error);
            if (checkoutFailed)
            {
                MessageBox.ShowError(error, "GIT Error");
            }
            DXP.Utils.PercentEndUndeterminedOperation();
            return !checkoutFailed;
        }

        /// <summary>
        /// Walks revisions newest to oldest. In each one, it follows Add-with-copy entries of the
        /// current path, or of a folder above it, back to their copy source until no further source
        /// is found. A copied subfolder is not the project.
        /// </summary>
        private static string GetInitialSubfolder(ICollection<LogItemEx> logItemsEx, string currentSubfolder)
        {
            string oldSubfolder = currentSubfolder;
            // Only revisions with folder changes can copy the project folder, so the others are
            // filtered out before the newest-first walk.
            foreach (var logItem in logItemsEx.OrderByDescending(item => item.Revision).Where(i => i.ChangeFolders.Any()).ToList())
            {
                var sourceFolder = GetSourcePath(logItem.ChangeFolders, oldSubfolder);
                if (sourceFolder != null)
                {
                    // Also stops when the source equals the current path, so a self-copy does not
                    // loop. Example: with /trunk/proj and an Add of /trunk/proj copied from
                    // /branches/old in this revision, the path becomes /branches/old and older
                    // revisions are then searched for that path.
                    while (sourceFolder != null && !oldSubfolder.Equals(sourceFolder.CopyFromPath, StringComparison.OrdinalIgnoreCase))
                    {
                        oldSubfolder = sourceFolder.CopyFromPath;
                        sourceFolder = GetSourcePath(logItem.ChangeFolders, oldSubfolder);
                    }
                }
            }
            return oldSubfolder;
        }

        /// <summary>
        /// Returns the first Add that has a copy source and whose path is a case-insensitive string
        /// prefix of currentPath, so it also matches an Add of a parent folder; null when none.
        /// </summary>
        private static ChangePath GetSourcePath(List<ChangePath> changePathes, string currentPath)
        {
            return changePathes.FirstOrDefault(p => p.Action == ChangeAction.Add &&
                                                        currentPath.StartsWith(p.Path, StringComparison.OrdinalIgnoreCase) &&
                                                        !string.IsNullOrEmpty(p.CopyFromPath));
        }

        /// <summary>
        /// True when either string is a case-insensitive prefix of the other, which includes equal
        /// strings; false when either is null. E.g. /a/b and /a give true, /a and /c give false.
        /// </summary>
        private static bool IsAnyStartsWith(string a, string b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            return a.StartsWith(b, StringComparison.OrdinalIgnoreCase) ||
                   b.StartsWith(a, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns one SVN revision into at most one Git commit. It takes the file changes under the
        /// current subfolder and, if the project folder was moved or deleted in this revision,
        /// follows it to its new path and takes that folder's files too. It then deletes the files
        /// of deleted folders and commits every touched path with the revision's metadata.
        /// newCurrentSubfolder returns the folder the project ends up in.
        /// </summary>
        private static bool ProcessLogItem(IVcsProject targetVcsProject, SVNConnectionString connectionString, LogItemEx logItem, string targetTmpWorkingCopyPath, string startOfUrl, string currentSubfolder, out string newCurrentSubfolder)
        {
            newCurrentSubfolder = currentSubfolder;
            // The trailing slash makes the prefix match select only paths inside the folder, so
            // /proj does not pick up /proj2/x.
            string currentSubfolderSlashed = currentSubfolder + '/';

            // Keeps the starting folder for the deleted-folder pass after the loop, because the
            // slashed subfolder can change inside it.
            string folderSlashed = currentSubfolderSlashed;
            var vcsFileNamesForCommit = new VcsFileNames();

            var changeFiles = GetChangeFiles(logItem.ChangeFiles, currentSubfolderSlashed);
            var changeFolder = GetNextFolder(logItem.ChangeFolders, currentSubfolder);

            // Runs until no files are left and no further move of the project folder is found in
            // this revision.
            while (changeFiles.Count > 0 || changeFolder != null)
            {
                // change files: get from server
                if (changeFiles.Count > 0)
                {
                    var vcsFileNamesForAdd = new VcsFileNames();
                    var vcsFileNamesForDelete = new VcsFileNames();
                    var filesToMove = new List<ChangePath>();

                    foreach (var changeFile in changeFiles)
                    {
                        // convert svn relative path to absolute path
                        string targetPath = Path.Combine(targetTmpWorkingCopyPath, changeFile.Path.Substring(currentSubfolderSlashed.Length));
                        // A path that resolves outside the working copy, for example through ..
                        // segments, aborts the whole revision.
                        if (!EnsurePathInWorkingCopy(targetTmpWorkingCopyPath, targetPath))
                        {
                            return false;
                        }

                        // ensure folder exist
                        EnsureFolderExists(Path.GetDirectoryName(targetPath));

                        switch (changeFile.Action)
                        {
                            case ChangeAction.Add:
                            case ChangeAction.Modify:
                            case ChangeAction.Replace:

                                if (changeFile.Action == ChangeAction.Add &&
                                    !string.IsNullOrEmpty(changeFile.CopyFromPath) &&
                                    !changeFile.CopyFromPath.Equals(changeFile.Path, StringComparison.OrdinalIgnoreCase))
                                {
                                    // there is the moving of a folder
                                    // defer this step when all files and folders are existed
                                    // move action: changeFile.path - new path, changeFile.copyFromPath - old path
                                    filesToMove.Add(changeFile);
                                    // continue inside the switch moves on to the next changed
                                    // file, so a moved file is neither downloaded nor added here.
                                    continue;
                                }

                                // new file
                                string fileName = startOfUrl + changeFile.Path; // full path on SVN server
                                // Fetches the file's content as of this revision into targetPath.
                                if (!ExtractFileRevision(connectionString, fileName, logItem.Revision, targetPath))
                                {
                                    return false;
                                }
                                // Modify and Replace go to Add as well as new files, so changed
                                // content is staged for the commit.
                                vcsFileNamesForAdd.Add(targetPath);
                                break;

                            case ChangeAction.Delete:

                                if (changeFiles.Any(file =>
                                    file.CopyFromPath != null &&
                                    file.Path.StartsWith(currentSubfolderSlashed, StringComparison.OrdinalIgnoreCase) &&
                                    file.CopyFromPath.Equals(changeFile.Path, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // this is a file renaming - delete should be skipped. In this case we suppose that rename will be added before
                                    continue;
                                }

                                vcsFileNamesForDelete.Add(targetPath);
                                break;
                        }
                    }

                    foreach (var changeFile in filesToMove)
                    {
                        // try get source file from temp folder
                        var sourceTempFile = Path.Combine(targetTmpWorkingCopyPath, changeFile.CopyFromPath.Replace(currentSubfolderSlashed, string.Empty));
                        if (sourceTempFile.Equals(changeFile.CopyFromPath, StringComparison.OrdinalIgnoreCase))
                        {
                            sourceTempFile = Path.Combine(targetTmpWorkingCopyPath, changeFile.Path.Substring(currentSubfolderSlashed.Length));
                        }
                        if (!EnsurePathInWorkingCopy(targetTmpWorkingCopyPath, sourceTempFile))
                        {
                            return false;
                        }

                        // if source file not exist get it from the server
                        if (!File.Exists(sourceTempFile))
                        {
                            // ensure folder exist
                            EnsureFolderExists(Path.GetDirectoryName(sourceTempFile));

                            string fileName = startOfUrl + changeFile.CopyFromPath; // full path on SVN server
                            if (!ExtractFileRevision(connectionString, fileName, changeFile.CopyFromRevision, sourceTempFile))
                            {
                                return false;
                            }
                        }

                        string targetTempFile = Path.Combine(targetTmpWorkingCopyPath, changeFile.Path.Substring(currentSubfolderSlashed.Length));
                        if (!EnsurePathInWorkingCopy(targetTmpWorkingCopyPath, targetTempFile))
                        {
                            return false;
                        }
                        // Equal paths mean there is nothing to rename: the file is only listed for
                        // the commit, without being added or renamed here.
                        if (sourceTempFile.Equals(targetTempFile, StringComparison.OrdinalIgnoreCase))
                        {
                            // optional step - copy operation
                            vcsFileNamesForCommit.Add(sourceTempFile);
                        }
                        else
                        {
                            // optional step - delete target file
                            if (File.Exists(targetTempFile))
                            {
                                File.Delete(targetTempFile);
                            }

                            if (!RenameFile(targetVcsProject, sourceTempFile, targetTempFile))
                            {
                                return false;
                            }

                            // Both paths are committed, so that Git records the removal and the
                            // new file of the rename.
                            vcsFileNamesForCommit.Add(sourceTempFile);
                            vcsFileNamesForCommit.Add(targetTempFile);
                        }
                    }

                    // add to VCS
                    if (vcsFileNamesForAdd.GetCount() > 0)
                    {
                        if (!AddFiles(targetVcsProject, vcsFileNamesForAdd))
                        {
                            return false;
                        }
                        vcsFileNamesForCommit.AddStrings(vcsFileNamesForAdd);
                    }

                    // delete files
                    if (vcsFileNamesForDelete.GetCount() > 0)
                    {
                        if (!DeleteFiles(targetVcsProject, vcsFileNamesForDelete))
                        {
                            return false;
                        }
                        vcsFileNamesForCommit.AddStrings(vcsFileNamesForDelete);
                    }

                    // Clearing lets the loop end when no folder move follows; otherwise the same
                    // files would be processed again.
                    changeFiles.Clear();
                }

                // Follows the project folder to where it was copied in this revision and collects
                // the files under the new path, so they go into the same commit.
                if (changeFolder != null)
                {
                    currentSubfolder = changeFolder.Path;
                    newCurrentSubfolder = currentSubfolder;
                    currentSubfolderSlashed = currentSubfolder + '/';

                    changeFiles = GetChangeFiles(logItem.ChangeFiles, currentSubfolderSlashed);
                    changeFolder = GetNextFolder(logItem.ChangeFolders, currentSubfolder);
                }
            }


            // Deleted folders are looked up under the starting folder, not the one followed inside
            // the loop.
            var deletedFolders = GetDeletedFolders(logItem.ChangeFolders, folderSlashed);
            var vcsFileNamesForFolderDelete = new VcsFileNames();
            foreach (var deletedChangeFolder in deletedFolders)
            {
                string deletedFolder = Path.Combine(targetTmpWorkingCopyPath, deletedChangeFolder.Path.Substring(folderSlashed.Length));
                if (!EnsurePathInWorkingCopy(targetTmpWorkingCopyPath, deletedFolder))
                {
                    return false;
                }
                // A folder already absent in the working copy has nothing left to delete.
                if (Directory.Exists(deletedFolder))
                {
                    var files = Directory.GetFiles(deletedFolder, "*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        // IndexOf skips files already listed in this revision, such as ones just
                        // added or renamed, so no path is deleted or listed twice.
                        if (vcsFileNamesForCommit.IndexOf(file) < 0)
                        {
                            vcsFileNamesForFolderDelete.Add(file);
                            vcsFileNamesForCommit.Add(file);
                        }
                    }
                }
            }

            // delete files
            if (vcsFileNamesForFolderDelete.GetCount() > 0)
            {
                if (!DeleteFiles(targetVcsProject, vcsFileNamesForFolderDelete))
                {
                    return false;
                }
            }

            // commit files
            if (vcsFileNamesForCommit.GetCount() > 0)
            {
                if (!CommitFiles(targetVcsProject, vcsFileNamesForCommit, logItem))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both paths go through GetFullPath, which resolves . and .., and lose trailing
        /// separators. The path passes if it equals the folder or starts with the folder plus a
        /// separator; that separator keeps C:\tmp\target2 from passing as inside C:\tmp\target.
        /// Otherwise an error is shown and false returned.
        /// </summary>
        private static bool EnsurePathInWorkingCopy(string workingCopyPath, string path)
        {
            var fullFolder = Path.GetFullPath(workingCopyPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (fullPath.Equals(fullFolder, StringComparison.OrdinalIgnoreCase) ||
                fullPath.StartsWith(fullFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            MessageBox.ShowError(string.Format("Path {0} is outside of the working copy.", path), "SVN Error");
            return false;
        }

        /// <summary>
        /// Selects the entries whose path starts, ignoring case, with the slashed folder, i.e.
        /// files inside it at any depth.
        /// </summary>
        private static List<ChangePath> GetChangeFiles(List<ChangePath> changeFiles, string currentSubfolderSlashed)
        {
            return changeFiles.Where(f => f.Path.StartsWith(currentSubfolderSlashed, StringComparison.OrdinalIgnoreCase))
                                .ToList();
        }

        /// <summary>
        /// Returns a folder only when the current folder, or a folder around it, was deleted or was
        /// the source of a copy in this revision. The result is the first entry copied from the
        /// current folder or a folder above it, other than the current folder itself: a copied
        /// subfolder does not move the project.
        /// </summary>
        private static ChangePath GetNextFolder(List<ChangePath> changeFolders, string currentSubfolder)
        {
            // check if a folder were deleted earlier
            bool folderDeleted = changeFolders.Any(
                p => IsAnyStartsWith(currentSubfolder, p.Path) && p.Action == ChangeAction.Delete ||
                     IsAnyStartsWith(currentSubfolder, p.CopyFromPath) && p.Action == ChangeAction.Add);

            // With no related delete or copy, the project stayed where it was in this revision and
            // there is nothing to follow.
            if (!folderDeleted)
            {
                return null;
            }

            // Example: folder /trunk/proj with a Delete of /trunk/proj and an Add of /trunk/app
            // copied from /trunk/proj; the check above passes and /trunk/app is returned.
            return changeFolders.FirstOrDefault(f => f.CopyFromPath != null &&
                                                     currentSubfolder.StartsWith(f.CopyFromPath, StringComparison.OrdinalIgnoreCase) &&
                                                     !f.Path.Equals(currentSubfolder, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the Delete entries under the folder, leaving out any folder that another entry
        /// under it was copied from, so a move is not treated as a deletion.
        /// </summary>
        private static List<ChangePath> GetDeletedFolders(List<ChangePath> changeFolders, string currentSubfolderSlashed)
        {
            var folders = changeFolders.Where(f => f.Path.StartsWith(currentSubfolderSlashed, StringComparison.OrdinalIgnoreCase))
                                       .ToList();

            return folders.Where(f => f.Action == ChangeAction.Delete &&
                                      !folders.Any(p => p.CopyFromPath != null &&
                                                        p.CopyFromPath.Equals(f.Path, StringComparison.OrdinalIgnoreCase)))
                          .ToList();
        }

        private static bool ExtractFileRevision(SVNConnectionString connectionString, string url, long revision, string targetPath)
        {
            // The revision is passed to the proxy as an int.
            if (!connectionString.SharpSVNProxy.ExtractRevisionEx(EscapeSymbolsNotEscapedByUriEscape(url), (int)revision, targetPath))
            {
                MessageBox.ShowError(string.Format("Get {0} on revision {1} failed.", url, revision), "SVN Error");
                return false;
            }
            return true;
        }

        private static string EscapeSymbolsNotEscapedByUriEscape(string url)
        {
            // Only '#' is replaced by %23, since in a URI an unescaped '#' would start a fragment
            // and cut off the rest of the path.
            return url.Replace("#", "%23");
        }

        private static Uri GetRepositoryRoot(SVNConnectionString connectionString, string url)
        {
            return connectionString.SharpSVNProxy.GetRepositoryRoot(url);
        }

        /// <summary>
        /// Add and Delete report failure as a non-empty error string, while Rename, Commit and Push
        /// further down report it as a non-zero return; each shows its error and returns false.
        /// </summary>
        private static bool AddFiles(IVcsProject targetVcsProject, IVcsFileNames vcsFileNamesForAdd)
        {
            var error = targetVcsProject.Add(vcsFileNamesForAdd, string.Empty, new TVcsAddFlagSet());
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.ShowError(error, "GIT Error");
                return false;
            }
            return true;
        }

        private static bool DeleteFiles(IVcsProject targetVcsProject, IVcsFileNames vcsFileNamesForDelete)
        {
            var error = targetVcsProject.Delete(vcsFileNamesForDelete);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.ShowError(error, "GIT Error");
                return false;
            }
            return true;
        }

        private static bool RenameFile(IVcsProject targetVcsProject, string sourcePath, string targetPath)
        {
            var result = targetVcsProject.Rename(sourcePath, targetPath) == 0;
            if (!result)
            {
                MessageBox.ShowError("Rename failed.", "GIT Error");
            }
            return result;
        }

        private static bool CommitFiles(IVcsProject targetVcsProject, IVcsFileNames vcsFileNamesForCommit, LogItemEx sourceLogItem)
        {
            // The SVN revision's time as ticks, its author and its log message are passed on, so
            // each commit carries the metadata of its source revision.
            var result = targetVcsProject.CommitEx(vcsFileNamesForCommit, 
                                                    sourceLogItem.Time.Ticks, 
                                                    sourceLogItem.Author, 
                                                    sourceLogItem.LogMessage) == 0;
            if (!result)
            {
                MessageBox.ShowError(string.Format("Commit on revision {0} failed.", sourceLogItem.Revision), "GIT Error");
            }

            return result;
        }

        /// <summary>
        /// The push runs only after the whole history and the project file have been committed, so
        /// nothing is pushed when the project file commit fails.
        /// </summary>
        private static bool DoFinalCommitProjectFile(IGitVcsProject targetVcsProject, string originalProjectFile, string targetTmpWorkingCopyPath)
        {
            if (!CommitProjectFile(targetVcsProject, originalProjectFile, targetTmpWorkingCopyPath))
            {
                return false;
            }

            if (!Push(targetVcsProject))
            {
                return false;
            }

            return true;
        }

        private static bool CommitProjectFile(IVcsProject targetVcsProject, string originalProjectFile, string targetTmpWorkingCopyPath)
        {
            // The project file is copied into the root of the working copy under its own name,
            // overwriting any file already there.
            string localPath = Path.Combine(targetTmpWorkingCopyPath, Path.GetFileName(originalProjectFile));
            File.Copy(originalProjectFile, localPath, overwrite: true);
            var vcsFileNamesForCommit = new VcsFileNames();
            vcsFileNamesForCommit.Add(localPath);
            string message = "Project was moved to the native VCS repository (Versioned Storage).";
            if (targetVcsProject.Commit(vcsFileNamesForCommit, message) != 0)
            {
                MessageBox.ShowError("Commit project failed.", "GIT Error");
                return false;
            }

            return true;
        }

        private static bool Push(IGitVcsProject targetVcsProject)
        {
            if (targetVcsProject.Push() != 0)
            {
                MessageBox.ShowError("Push failed.", "GIT Error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Existing content is deleted so the checkout starts in an empty folder.
        /// </summary>
        private static void RecreateFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive: true);
            }

            Directory.CreateDirectory(path);
        }

        private static void EnsureFolderExists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private static void CopyFolderWithAllFiles(string sourcePath, string targetPath)
        {
            // Copies every file below sourcePath to the same relative place below targetPath,
            // creating folders as needed.
            foreach (string fileName in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
            {
                CopyFileToFolder(fileName, sourcePath, targetPath);
            }
        }

        private static string CopyFileToFolder(string filePath, string sourceFolder, string targetFolder)
        {
            // The new path replaces the sourceFolder text with targetFolder; e.g. C:\a\x.txt with
            // C:\a and C:\b gives C:\b\x.txt.
            var newPath = filePath.Replace(sourceFolder, targetFolder);
            var path = Path.GetDirectoryName(newPath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.Copy(filePath, newPath, overwrite: true);
            return newPath;
        }

        private static void ArchiveFolder(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                // Zips the folder next to itself as name.zip, or the first free name among
                // name_1.zip, name_2.zip and so on, with the folder itself as the top entry.
                var zipFilePath = dirPath + ".zip";
                int i = 0;
                while (File.Exists(zipFilePath))
                {
                    i++;
                    zipFilePath = string.Format("{0}_{1}.zip", dirPath, i);
                }
                ZipFile.CreateFromDirectory(dirPath, zipFilePath, CompressionLevel.Optimal, includeBaseDirectory: true);
            }
        }

        private static void RemoveFolderRecursive(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath) || !Directory.Exists(dirPath))
            {
                return;
            }
            var files = Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                // Attributes are reset to Normal first, because deleting a read-only file fails,
                // and Git object files are often read-only.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            Directory.Delete(dirPath, true);
        }

    }
}
