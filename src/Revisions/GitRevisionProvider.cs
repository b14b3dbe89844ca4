/*
 * Reads a state's history and its past contents from one Git branch by walking back from the
 * branch tip through single-parent commits. A file's name can change between commits, so each step
 * diffs the parent against the child and follows a rename back to the older path. Both the history
 * lookup and the version lookup rely on this walk. A version is a commit SHA, and an empty version
 * means the branch tip. Results are either message-and-SHA history entries or a StringItem holding
 * the file's text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.Skyline.DataStore.Providers.Git;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.Revisions;
using LibGitBlob = LibGit2Sharp.Blob;
using LibGitBranch = LibGit2Sharp.Branch;
using LibGitCommit = LibGit2Sharp.Commit;
using LibGitTreeChanges = LibGit2Sharp.TreeChanges;

namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// This class is dependent on <see cref="IGitDataContext"/> and is used to get revisions and versions of the
    /// state from the git repository that store the state files.
    /// </summary>
    public class GitRevisionProvider : IRevisionProvider
    {
        /// <summary>
        /// The branch name is set once in the constructor and is used by every public call. A
        /// branch that does not exist only causes an error when a lookup runs.
        /// </summary>
        private string _branch;

        /// <summary>
        /// Gets the DataStore context.
        /// </summary>
        private IGitDataContext Context { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GitRevisionProvider"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="branch">The branch on which the provider is going to work</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="context" /> is <c>null</c>.</exception>
        public GitRevisionProvider(IGitDataContext context, string branch)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Context = context;
            _branch = branch;
        }

        /// <inheritdoc />
        public IEnumerable<SystemStateHistoryEntry> GetHistory(string stateId)
        {
            return GetHistory(_branch, stateId);
        }

        /// <inheritdoc />
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public StringItem GetStateVersion(string stateId, string stateVersion = null)
        {
            // Id is the file's path at that commit, so an older version of a renamed state comes
            // back under its old name.
            var versionIdentifier = GetStateVersionImplementation(_branch, stateId, stateVersion);

            return new StringItem
            {
                Id = versionIdentifier.Id,
                CommitMessage = versionIdentifier.CommitMessage,
                Data = versionIdentifier.Content.GetContentText(),
            };
        }

        private StateGitItem GetStateVersionImplementation(string branchName, string stateId, string stateVersion)
        {
            try
            {
                var branch = Context.Repository.Branches[branchName];
                // Null or empty selects the tip, so the path walk below matches on its first
                // commit.
                if (string.IsNullOrEmpty(stateVersion))
                {
                    stateVersion = branch.Tip.Sha;
                }

                // The path is traced from the tip back to the requested SHA, following renames.
                // Null means a root commit was reached without meeting that SHA.
                var fileName = GetFileNameOfSpecificVersion(branch.Tip, stateId, stateVersion);
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new StateNotFoundException(stateId, stateVersion);
                }

                // commit is null when the SHA is not on the branch, and the tree entry is null
                // when the file is missing at that commit. The resulting NullReferenceException
                // becomes StateNotFoundException below.
                var commit = branch.Commits.Where(x => x.Sha == stateVersion).FirstOrDefault();
                var blob = commit.Tree[fileName].Target as LibGitBlob;

                return new StateGitItem(fileName, stateVersion, commit.Message, blob);
            }
            catch (NullReferenceException)
            {
                // A missing branch, an unknown commit and a file absent at that commit all end up
                // here as the same StateNotFoundException.
                throw new StateNotFoundException(stateId, stateVersion);
            }
        }

        private IEnumerable<SystemStateHistoryEntry> GetHistory(string branchName, string stateId)
        {
            var revisionInfo = new List<SystemStateHistoryEntry>();
            // "HEAD" is reported as the version in the not-found errors because the history walk
            // always starts at the tip.
            var branch = Context.Repository.Branches[_branch];
            if (branch == null)
            {
                throw new StateNotFoundException(stateId, "HEAD");
            }

            GetStateRevisionInfo(branch.Tip, stateId, revisionInfo);

            // Empty only when the tip lacks the file. A file present at the tip is recorded at the
            // latest by the commit whose diff adds it, or by the root commit.
            if (!revisionInfo.Any())
            {
                throw new StateNotFoundException(stateId, "HEAD");
            }

            return revisionInfo;
        }

        /// <summary>
        /// Obtains the history of a host file and it adds the commit messages to the revision List.
        /// This method is recursive and it calls itself until it reaches the first commit of a file.
        /// </summary>
        /// <param name="currentCommit">Current commit in the repository.</param>
        /// <param name="stateId">Name of the State.</param>
        /// <param name="revisionInfo">List that contains revision information.</param>
        private void GetStateRevisionInfo(LibGitCommit currentCommit, string stateId, List<SystemStateHistoryEntry> revisionInfo)
        {
            // The walk stops at the first commit where the path does not exist, which is the
            // parent of the commit that added the file under its earliest name.
            if (currentCommit.Tree[stateId] == null)
            {
                return;
            }

            // A root commit has no parent to diff against, so it is listed whenever it contains
            // the file.
            if (!currentCommit.Parents.Any())
            {
                revisionInfo.Add(new SystemStateHistoryEntry
                {
                    ChangeDescription = currentCommit.Message,
                    Version = currentCommit.Sha,
                });
                return;
            }

            // Single throws InvalidOperationException on a merge commit, so only linear history
            // can be walked.
            var parentCommit = currentCommit.Parents.Single();

            LibGitTreeChanges changesParentAndChild = GetTreeChanges(currentCommit, parentCommit);

            string parentPath = GetParentPath(changesParentAndChild, stateId);

            // Any change entry for the path counts, including Added and Renamed, so the commit
            // that introduced the file is recorded. Example: A adds s.sls, B changes another file,
            // C edits s.sls; the entries are C then A, newest first.
            var isFileModified = IsFileChanged(changesParentAndChild, stateId);
            if (isFileModified)
            {
                revisionInfo.Add(new SystemStateHistoryEntry()
                {
                    ChangeDescription = currentCommit.Message,
                    Version = currentCommit.Sha,
                });
            }

            // The walk continues on the parent using the path as it was named there.
            GetStateRevisionInfo(parentCommit, parentPath, revisionInfo);
        }

        /// <summary>
        /// Walks back from the tip, carrying the path across renames, until it reaches the commit
        /// with the given SHA. It returns the path as named at that commit, or null after a root
        /// commit with no match. It does not check that the file exists there.
        /// </summary>
        private string GetFileNameOfSpecificVersion(LibGitCommit currentCommit, string stateId, string version)
        {
            if (currentCommit.Sha == version)
            {
                return stateId;
            }

            if (!currentCommit.Parents.Any())
            {
                return null;
            }

            // As in the history walk, Single rejects merge commits.
            var parentCommit = currentCommit.Parents.Single();

            LibGitTreeChanges changesParentAndChild = GetTreeChanges(currentCommit, parentCommit);

            string parentPath = GetParentPath(changesParentAndChild, stateId);

            return GetFileNameOfSpecificVersion(parentCommit, parentPath, version);
        }

        /// <summary>
        /// Only a Renamed change maps a path to its old name; any other change, or none, keeps the
        /// path. Example: if the child renamed old.sls to new.sls, looking up new.sls returns
        /// old.sls.
        /// </summary>
        private string GetParentPath(LibGitTreeChanges changesParentAndChild, string currentPath)
        {
            var entryChange = changesParentAndChild.FirstOrDefault(c => c.Path == currentPath);
            if (entryChange != null && entryChange.Status == LibGit2Sharp.ChangeKind.Renamed)
            {
                return entryChange.OldPath;
            }

            return currentPath;
        }

        private LibGitTreeChanges GetTreeChanges(LibGitCommit currentCommit, LibGitCommit parentCommit)
        {
            // The parent tree is the old side and the child tree the new side, so Added and
            // Renamed statuses read forward in time.
            return Context.Repository.Diff.Compare<LibGitTreeChanges>(parentCommit.Tree, currentCommit.Tree);
        }

        private bool IsFileChanged(LibGitTreeChanges changesParentAndChild, string currentPath)
        {
            return changesParentAndChild.FirstOrDefault(c => c.Path == currentPath) != null;
        }
    }
}
