// Stand-in for the platform's git provider, on LibGit2Sharp: each item is a file at the root of
// the tree of one branch of a bare repository, named by the item's id, and each change is one
// commit on that branch with the item's commit message and the repository options' identity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using LibGit2Sharp;
using NationalInstruments.Skyline.DataStore.Core;

namespace NationalInstruments.Skyline.DataStore.Providers.Git
{
    /// <summary>
    /// A text file of the repository with the message of the commit that writes it.
    /// </summary>
    public class StringItem : IEquatable<StringItem>
    {
        public string Id { get; set; }

        public string Data { get; set; }

        public string CommitMessage { get; set; }

        public bool Equals(StringItem other)
        {
            return other != null && Id == other.Id && Data == other.Data && CommitMessage == other.CommitMessage;
        }

        public override bool Equals(object obj) => Equals(obj as StringItem);

        public override int GetHashCode() => HashCode.Combine(Id, Data, CommitMessage);
    }

    /// <summary>
    /// Turns an item into a file of the repository and back.
    /// </summary>
    public interface IGitSerializer<T>
    {
        string GetId(T item);

        string GetCommitMessage(T item);

        string Serialize(T item);

        T Deserialize(string id, string content);
    }

    public class StringSerializer : IGitSerializer<StringItem>
    {
        public string GetId(StringItem item) => item.Id;

        public string GetCommitMessage(StringItem item) => item.CommitMessage;

        public string Serialize(StringItem item) => item.Data ?? string.Empty;

        public StringItem Deserialize(string id, string content) => new StringItem { Id = id, Data = content };
    }

    public interface IGitDataContext
    {
        Repository Repository { get; }
    }

    /// <summary>
    /// Opens the bare repository at the path, creating it when the path holds none.
    /// </summary>
    public class GitDataContext : IGitDataContext
    {
        public GitDataContext(string path, RepositoryOptions options)
        {
            if (!LibGit2Sharp.Repository.IsValid(path))
            {
                Directory.CreateDirectory(path);
                LibGit2Sharp.Repository.Init(path, true);
            }

            Repository = new Repository(path, options);
            Identity = options?.Identity;
        }

        public Repository Repository { get; }

        internal Identity Identity { get; }
    }

    public class GitDataProvider<T> : IDataProvider<T>
    {
        private readonly GitDataContext _context;
        private readonly string _branch;
        private readonly IGitSerializer<T> _serializer;

        public GitDataProvider(IGitDataContext context, string branch, IGitSerializer<T> serializer)
        {
            _context = (GitDataContext)context;
            _branch = branch;
            _serializer = serializer;
        }

        private Repository Repository => _context.Repository;

        private Commit Tip => Repository.Branches[_branch]?.Tip;

        public void Insert(T item)
        {
            var id = _serializer.GetId(item);
            var existing = ReadAll().Where(stored => _serializer.GetId(stored) == id).ToList();
            if (existing.Any())
            {
                throw new ProviderDuplicateKeyException<T>(existing);
            }

            Commit(tree => Write(tree, item), _serializer.GetCommitMessage(item));
        }

        public IEnumerable<T> Get(Expression<Func<T, bool>> filter)
        {
            return ReadAll().Where(filter.Compile()).ToList();
        }

        public IEnumerable<T> Get(Expression<Func<T, bool>> filter, PaginationQuery pagination)
        {
            return Get(filter).Skip(pagination.Skip).Take(pagination.Take).ToList();
        }

        public void Delete(Expression<Func<T, bool>> filter)
        {
            var matches = Get(filter).ToList();
            if (matches.Any())
            {
                Commit(tree => matches.ForEach(item => tree.Remove(_serializer.GetId(item))), null);
            }
        }

        public void Update(Expression<Func<T, bool>> filter, Changes<T> changes)
        {
            throw new NotSupportedException("Files are replaced, not updated.");
        }

        public int Replace(Expression<Func<T, bool>> filter, T item)
        {
            var matches = Get(filter).ToList();
            if (matches.Any())
            {
                Commit(tree =>
                {
                    matches.ForEach(match => tree.Remove(_serializer.GetId(match)));
                    Write(tree, item);
                }, _serializer.GetCommitMessage(item));
            }

            return matches.Count;
        }

        public long CountAll()
        {
            return ReadAll().Count;
        }

        private List<T> ReadAll()
        {
            var tip = Tip;
            if (tip == null)
            {
                return new List<T>();
            }

            return tip.Tree
                .Where(entry => entry.TargetType == TreeEntryTargetType.Blob)
                .Select(entry => _serializer.Deserialize(entry.Name, ((Blob)entry.Target).GetContentText()))
                .ToList();
        }

        private void Write(TreeDefinition tree, T item)
        {
            var content = new MemoryStream(Encoding.UTF8.GetBytes(_serializer.Serialize(item)));
            tree.Add(_serializer.GetId(item), Repository.ObjectDatabase.CreateBlob(content), Mode.NonExecutableFile);
        }

        private void Commit(Action<TreeDefinition> change, string message)
        {
            var tip = Tip;
            var tree = tip == null ? new TreeDefinition() : TreeDefinition.From(tip);
            change(tree);
            var signature = new Signature(_context.Identity, DateTimeOffset.Now);
            var commit = Repository.ObjectDatabase.CreateCommit(
                signature,
                signature,
                message ?? string.Empty,
                Repository.ObjectDatabase.CreateTree(tree),
                tip == null ? new Commit[0] : new[] { tip },
                false);
            Repository.Refs.Add("refs/heads/" + _branch, commit.Id, true);
        }
    }
}
