/*
 * Keeps each system state in two stores: a metadata record (SystemStateEntry) in a Mongo-backed
 * provider keyed by a generated ObjectId, and the state's content as a text file in a git-backed
 * provider keyed by a file name derived from the state's name, with a revision provider reading
 * past versions and history of those files. Each public operation checks its arguments, logs
 * through a trace point, and does its provider work inside one shared lock, so calls on one
 * instance run one at a time. Create and import write the git file first and the metadata second.
 * Reads go from id to file name through the metadata and then fetch content from git. Update,
 * replace and revert rewrite the git file, renaming it through ReplaceGitItem when the file name
 * changes, and then update the metadata. Provider duplicate-key errors are turned into
 * DuplicateStateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using NationalInstruments.Skyline.DataStore.Core;
using NationalInstruments.Skyline.DataStore.Providers.Git;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Model;
using NationalInstruments.Skyline.SystemsStateManager.Revisions;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;
using NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer;
using MessageBus = NationalInstruments.Skyline.MessageBus;
using Serializer = NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer;

namespace NationalInstruments.Skyline.SystemsStateManager.States
{
    public class SystemsStateManagerFacade : ISystemsStateManagerFacade
    {
        /// <summary>
        /// Held around every provider sequence in the public methods, so the git write and the
        /// Mongo write of one call cannot interleave with another call's; the private helpers take
        /// no lock and rely on their callers holding it.
        /// </summary>
        private readonly object _facadeLock = new object();
        private readonly ITraceLogger _logger;
        /// <summary>
        /// Created once in the constructor; CreateState and UpdateState test IsEnabled before
        /// building their joined argument strings, so those joins only cost anything when tracing
        /// is on.
        /// </summary>
        private readonly MessageBus.TracePoint _tracePoint;
        private readonly IDataProvider<SystemStateEntry>               _mongoDataProvider;
        private readonly IDataProvider<StringItem>                     _gitDataProvider;
        private readonly IRevisionProvider _gitRevisionProvider;

        /// <summary>
        /// The three providers are null-checked, but the logger is not, and it is used right away
        /// to make the trace point.
        /// </summary>
        public SystemsStateManagerFacade(ITraceLogger logger, IDataProvider<SystemStateEntry> mongoDataProvider, IDataProvider<StringItem> gitDataProvider, IRevisionProvider gitRevisionProvider)
        {
            if (mongoDataProvider == null)
            { 
                throw new ArgumentNullException("mongoDataProvider");
            }
            if (gitDataProvider == null)
            { 
                throw new ArgumentNullException("gitDataProvider");
            }
            if (gitRevisionProvider == null) 
            { 
                throw new ArgumentNullException("gitRevisionProvider");
            }
            _mongoDataProvider = mongoDataProvider;
            _gitDataProvider = gitDataProvider;
            _gitRevisionProvider = gitRevisionProvider;
            _logger = logger;
            _tracePoint = _logger.MakeTracePoint("SystemsStateManagerFacade");
        }

        /// <summary>
        /// Returns the new state's id; the content is built from feeds and packages and serialized,
        /// unlike ImportState, which stores caller text as given.
        /// </summary>
        public string CreateState(string name, string description, StateDistribution distribution, StateArchitecture architecture, IEnumerable<Feed> feeds, IEnumerable<Package> packages)
        {
            if (_tracePoint.IsEnabled)
            {
                _logger.Log(_tracePoint, "Create State - name: {0}, description: {1}, distribution: {2}, architecture: {3}, feeds: {4}, packages: {5}",
                            name, description, distribution, architecture, feeds == null ? "null" : String.Join(",", feeds), packages == null ? "null" : String.Join(",", packages));
            }
            // Only the name is required; description, feeds and packages may be null, and the
            // trace line prints "null" for null feeds and packages.
            if (String.IsNullOrEmpty(name))
            { 
                _logger.Error("Create State - Invalid name. Null or empty.");
                throw new InvalidArgumentException();
            }
            // Runs before any id is generated or anything is written, so an exception raised here
            // leaves both stores untouched.
            SystemStateHelpers.CheckDistributionArchitectureCombinationValidity(distribution, architecture);

            // A fresh ObjectId per call, so a duplicate can only come from the file name, never
            // from the id.
            var stateId = new BsonObjectId(ObjectId.GenerateNewId()).ToString();
            // Two different names that map to the same file name collide at the git insert below
            // and are reported as a duplicate state.
            var fileName = SystemStateHelpers.CreateFileNameFromName(name);
            var state = new SystemStateEntry(stateId, name, fileName, description, distribution, architecture);
            var saltState = new SaltStateEntry(feeds, packages);
            try
            {
                lock (_facadeLock)
                {
                    // A duplicate-key failure here throws before the Mongo insert runs, so no
                    // metadata record is created for a file name that is already taken.
                    _gitDataProvider.Insert(Serializer.StringSerializationProxy.Serialize(saltState, fileName, CommitMessages.StateCreated(fileName))); // This is more likely to fail, so we insert it first.
                    _mongoDataProvider.Insert(state);
                    return stateId;
                }
            }
            catch (ProviderDuplicateKeyException<StringItem> exception)
            { 
                // Single() expects the provider to report exactly one duplicate item; its Id is
                // the git file name, which is what the caller sees in the exception.
                var fileNameInGit = exception.DuplicateItems.Single().Id;
                _logger.Error("Create State - Duplicate state: " + fileNameInGit);
                throw new DuplicateStateException(fileNameInGit);
            }
        }

        /// <summary>
        /// Returns the ids that were not deleted: the ones with no metadata record plus any still
        /// found in Mongo after the delete. For example, ids {a, b, c} with only a and b stored
        /// gives inexistentIds {c}; if both deletes succeed, the result is {c}.
        /// </summary>
        public IEnumerable<string> DeleteStates(IEnumerable<string> ids)
        {
            _logger.Log(_tracePoint, "Delete States - ids: {0}", ids == null ? "null" : String.Join(",", ids));
            // An empty list passes this check and leads to no deletions and an empty result.
            if (ids == null || ids.Any(id => String.IsNullOrEmpty(id)))
            { 
                _logger.Error("Delete States - Invalid ids. Null or contain null.");
                throw new InvalidArgumentException();
            }            

            lock (_facadeLock)
            {
                // Only Id, Name and FileName are kept, since FileName is the key needed to delete
                // each git file.
                var states = _mongoDataProvider.Get(item => ids.Contains(item.Id)).Select(item => new
                {
                    item.Id,
                    item.Name,
                    item.FileName
                });
                // Except also drops repeated ids, so an id passed twice appears at most once in
                // this part of the result.
                var inexistentIds = ids.Except(states.Select(item => item.Id));

                // Delete mongoDb states
                _mongoDataProvider.Delete(item => ids.Contains(item.Id));
                
                // Delete git states
                foreach (var state in states)
                {
                    // Each state's git file is deleted by its file name, one provider call per
                    // state.
                    _gitDataProvider.Delete(item => item.Id == state.FileName);
                }

                // Get the undeleted ids
                var remainingStates = _mongoDataProvider.Get(item => ids.Contains(item.Id)).Select(item => item.Id);

                // Ids that were never stored come first, followed by stored ids the Mongo delete
                // did not remove.
                return inexistentIds.Concat(remainingStates);
            }
        }

        /// <summary>
        /// Returns the raw git item (file name, content, commit message) for the given version.
        /// Elsewhere in this class a null version is used to read the current file.
        /// </summary>
        public StringItem ExportStateContent(string id, string version)
        {
            _logger.Log(_tracePoint, "Export State - id: {0}, version: {1}", id, version);
            if (String.IsNullOrEmpty(id))
            { 
                _logger.Error("Export State - Invalid state id. Null or empty.");
                throw new InvalidArgumentException();
            }
            // Throws StateNotFoundException when no metadata record has this id, before git is
            // asked for anything.
            var fileName = GetFileName(id);
            lock (_facadeLock)
            {
                return _gitRevisionProvider.GetStateVersion(fileName, version);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public SystemState GetState(string id, string version = null)
        {
            _logger.Log(_tracePoint, "Get State - id: {0}, version: {1}", id, version);
            if (String.IsNullOrEmpty(id))
            { 
                _logger.Error("Get State - Invalid state id. Null or empty.");
                throw new InvalidArgumentException();
            }
            lock (_facadeLock)
            {
                return GetStateImplementation(id, version);
            }
        }

        /// <summary>
        /// Pages over the git history of the state's file. For example, skip 10 and take 5 over 30
        /// entries gives entries 11 to 15, with TotalCount 30.
        /// </summary>
        public SystemStateHistory GetStateHistory(string id, uint skip, uint take)
        {
            _logger.Log(_tracePoint, "Get State History - id: {0}, skip: {1}, take: {2}", id, skip, take);
            if (String.IsNullOrEmpty(id))
            { 
                _logger.Error("Get State History - Invalid state id. Null or empty.");
                throw new InvalidArgumentException();
            }
            lock (_facadeLock)
            {
                var fileName = GetFileName(id);
                var history = _gitRevisionProvider.GetHistory(fileName);
                return new SystemStateHistory
                {
                    Entries = history.Skip((int)skip).Take((int)take),
                    TotalCount = history.Count()
                };
            }
        }

        public SystemStateEntry GetStateMetadata(string id)
        {
            _logger.Log(_tracePoint, "Get State Metadata - id: {0}", id);
            if (String.IsNullOrEmpty(id))
            { 
                _logger.Error("Get State Metadata - Invalid state id. Null or empty.");
                throw new InvalidArgumentException();
            }
            lock (_facadeLock)
            {
                var metadata = _mongoDataProvider.Get(state => state.Id == id).FirstOrDefault();
                if (metadata == null)
                {
                    _logger.Error("Get State Metadata - State not found: {0}", id);
                    // The not-found exception names "HEAD" as the version, because only current
                    // metadata is read here.
                    throw new StateNotFoundException(id, "HEAD");
                }

                return metadata;
            }
        }

        public int GetStatesCount()
        {
            _logger.Log(_tracePoint, "Get States Count");
            lock (_facadeLock)
            {
                return (int) _mongoDataProvider.CountAll();
            }
        }

        public IEnumerable<SystemStateEntry> GetStatesMetadata(int skip, int take)
        {
            _logger.Log(_tracePoint, "Get States Metadata - skip: {0}, take: {1}", skip, take);
            lock (_facadeLock)
            {
                // The predicate matches every record; PaginationQuery does the paging, so skip and
                // take act on the whole collection.
                return _mongoDataProvider.Get(_ => true, new PaginationQuery(skip, take));
            }
        }

        /// <summary>
        /// Stores rawData verbatim as the git file once it has been checked as parseable state
        /// content; failures are logged and turned into this class's exceptions.
        /// </summary>
        public string ImportState(string name, string description, StateDistribution distribution, StateArchitecture architecture, string rawData)
        {
            _logger.Log(_tracePoint, "Import State - name: {0}, description: {1}, distribution: {2}, architecture: {3}, rawData: {4}", name, description, distribution, architecture, rawData);
            // Declared outside the try so the duplicate-key handler can name the file; it is
            // assigned before the insert, so it holds the computed name whenever that handler
            // runs.
            var fileName = string.Empty;
            try
            {
                if (String.IsNullOrEmpty(name))
                { 
                    _logger.Error("Import State - Invalid name. Null or empty.");
                    throw new InvalidArgumentException();
                }
                SystemStateHelpers.CheckDistributionArchitectureCombinationValidity(distribution, architecture);

                var serializer = new SaltStateSerializer();
                // The result is thrown away; only the exceptions matter.
                // StateInvalidYamlFormatException is rethrown as is, and UnsupportedStateException
                // becomes InvalidArgumentException in the handlers below.
                serializer.Deserialize(rawData); // This checks validity of the yml file

                var stateId = new BsonObjectId(ObjectId.GenerateNewId()).ToString();
                fileName = SystemStateHelpers.CreateFileNameFromName(name);
                var state = new SystemStateEntry(stateId, name, fileName, description, distribution, architecture);
                // The commit message marks the file as imported rather than created, which sets it
                // apart in the git history.
                var gitData = new StringItem
                {
                    Id = fileName,
                    CommitMessage = CommitMessages.StateImported(fileName),
                    Data = rawData
                };
                lock (_facadeLock)
                {
                    // Same order as CreateState: a duplicate file name fails here, before any
                    // metadata record is written.
                    _gitDataProvider.Insert(gitData);
                    _mongoDataProvider.Insert(state);
                    return stateId;
                }
            }
            catch (StateInvalidYamlFormatException)
            {
                _logger.Error("Import State - Invalid yaml format.");
                throw;
            }
            catch (UnsupportedStateException)
            {
                _logger.Error("Import State - Unsupported state format.");
                throw new InvalidArgumentException();
            }
            catch (ProviderDuplicateKeyException<StringItem> exception)
            {
                // The log shows the id the provider reported, but the exception carries the
                // locally computed file name.
                _logger.Error("Import State - Duplicate state: {0}", exception.DuplicateItems.First().Id);
                throw new DuplicateStateException(fileName);
            }
        }

        /// <summary>
        /// Overwrites the state's whole git content with rawData, using changeDescription as the
        /// commit message, and returns the state as re-read afterwards.
        /// </summary>
        public SystemState ReplaceStateContent(string id, string rawData, string changeDescription)
        {
            _logger.Log(_tracePoint, "Replace State Content - id: {0}, rawData: {1}, changeDescription: {2}", id, rawData, changeDescription);
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    _logger.Error("Replace State Content - Invalid id. Null or empty.");
                    throw new InvalidArgumentException();
                }
                var serializer = new SaltStateSerializer();
                serializer.Deserialize(rawData); // This checks validity of the yml file

                lock (_facadeLock)
                {
                    // Throws StateNotFoundException when no metadata record has this id.
                    var fileName = GetFileName(id);

                    // Only the timestamp changes in metadata; the name and the file name stay the
                    // same, so the git file keeps its name.
                    _mongoDataProvider.Update(item => item.Id == id, 
                        new Changes<SystemStateEntry>().Add(item => item.LastUpdatedTimestamp, DateTime.Now));
                    // Replace returns how many items it replaced; 0 means no git file has this
                    // name, which is reported as not found.
                    if (_gitDataProvider.Replace(item => item.Id == fileName, new StringItem
                        {
                            Id = fileName,
                            Data = rawData,
                            CommitMessage = changeDescription
                        }) == 0)
                    {
                        _logger.Error("Replace State Content - State not found: {0}", id);
                        throw new StateNotFoundException(id);
                    }
                    // Re-read while still under the lock, so the result reflects this write and
                    // not a later one.
                    return GetStateImplementation(id, null);
                }
            }
            catch (StateInvalidYamlFormatException)
            {
                _logger.Error("Replace State Content - Invalid yaml format.");
                throw;
            }
            catch (UnsupportedStateException)
            {
                _logger.Error("Replace State Content - Unsupported state format.");
                throw new InvalidArgumentException();
            }
            
        }

        /// <summary>
        /// Makes an older version of the state's file current again as a new git commit, restoring
        /// the older file name too if the state has been renamed since then.
        /// </summary>
        public void RevertStateToVersion(string id, string version)
        {
            _logger.Log(_tracePoint, "Revert State to Version - id: {0}, version: {1}", id, version);
            if (String.IsNullOrEmpty(id) || String.IsNullOrEmpty(version))
            {
                _logger.Error("Revert State to Version - Invalid Id or version. Null or empty.");
                throw new InvalidArgumentException();
            }
            try
            {
                lock(_facadeLock)
                { 
                    var state = _mongoDataProvider.Get(item => item.Id == id).FirstOrDefault();
                    if (state == null)
                    {
                        _logger.Error("Revert State to Version - State not found {0} in DB", id);
                        throw new StateNotFoundException(id, version);
                    }
                
                    var versionedGitState = _gitRevisionProvider.GetStateVersion(state.FileName, version);
                    // A null version reads the current file, which ReplaceGitItem uses as the item
                    // to replace.
                    var originalGitState = _gitRevisionProvider.GetStateVersion(state.FileName, null);
                    if (versionedGitState == null)
                    {
                        _logger.Error("Revert State to Version - State not found {0}/{1} in Git", id, version);
                        throw new StateNotFoundException(id, version);
                    }
                    // Wraps the old version's commit message, so the new commit shows which change
                    // was restored.
                    versionedGitState.CommitMessage = CommitMessages.StateReverted(versionedGitState.CommitMessage);
                    try
                    {
                        // When the old version had a different file name, ReplaceGitItem renames
                        // the current file back to it; an InternalException from there means
                        // another git file already has that name.
                        ReplaceGitItem(originalGitState, versionedGitState);
                    }
                    catch (InternalException)
                    {
                        throw new DuplicateStateException(versionedGitState.Id);
                    }
                    var changes = new Changes<SystemStateEntry>();
                    // Keeps the metadata file name in step with the git file, so later id-to-file
                    // lookups find the restored name.
                    if (originalGitState.Id != versionedGitState.Id)
                    {
                        changes.Add(item => item.FileName, versionedGitState.Id);
                    }
                    changes.Add(item => item.LastUpdatedTimestamp, DateTime.Now);
                    _mongoDataProvider.Update(item => item.Id == id, changes);
                }
            }
            catch (ProviderDuplicateKeyException<StringItem> exception)
            {
                var duplicateId = exception.DuplicateItems.Single().Id;
                _logger.Error("Revert State to Version - Duplicate state: {0}", duplicateId);
                throw new DuplicateStateException(duplicateId);
            }
        }

        /// <summary>
        /// Seven keys are accepted; UpdateState rejects the whole change set if any key falls
        /// outside them.
        /// </summary>
        private bool IsValidUpdateKey(string key)
        {
            return key == StateConstants.UpdateNameKey ||
                   key == StateConstants.UpdateDescriptionKey ||
                   key == StateConstants.UpdateDistributionKey ||
                   key == StateConstants.UpdateArchitectureKey ||
                   key == StateConstants.UpdateFeedsKey ||
                   key == StateConstants.UpdatePackagesKey ||
                   key == StateConstants.UpdateChangeDescriptionKey;
        }

        /// <summary>
        /// Applies a key-to-value change set to metadata and content. Values are cast to their
        /// expected types later, and a name change also renames the git file.
        /// </summary>
        public SystemState UpdateState(string id, Dictionary<string, object> changes)
        {
            if (_tracePoint.IsEnabled)
            {
                _logger.Log(_tracePoint, "Update State - id: {0}, changes: {1}", id, changes == null ? "null" : String.Join(",", changes));
            }
            if (String.IsNullOrEmpty(id) || changes == null)
            { 
                _logger.Error("Update State - Invalid id or changes. Null or empty.");
                throw new InvalidArgumentException();
            }
            // An empty dictionary passes both checks, and the state is still rewritten with a new
            // timestamp and a null commit message.
            if (changes.Keys.Any(key => !IsValidUpdateKey(key)))
            { 
                _logger.Error("Update State - Invalid properties to update.");
                throw new InvalidArgumentException();
            }
            try
            {
                lock (_facadeLock)
                { 
                    var metadata = _mongoDataProvider.Get(item => item.Id == id).FirstOrDefault();
                    if (metadata == null)
                    {
                        _logger.Error("Update State - State not found {0} in DB", id);
                        throw new StateNotFoundException(id);
                    }
                    // Runs before either store is written, checking any new distribution or
                    // architecture against the stored values it would pair with.
                    CheckDistributionArchitectureChangeCombinationValidity(metadata, changes);                   
                    var rawData = _gitDataProvider.Get(item => item.Id == metadata.FileName).FirstOrDefault();
                    if (rawData == null)
                    {
                        _logger.Error("Update State - State not found {0} in Git", id);
                        throw new StateNotFoundException(id);
                    }
                                    
                    // Also sets LastUpdatedTimestamp, even when no metadata key is present.
                    UpdateStateMetadata(ref metadata, changes);
                    // The new name, not the old file name, is the source of the new file name, so
                    // renaming a state renames its git file.
                    var newFileName = GetChangeName(changes);
                    if (!String.IsNullOrEmpty(newFileName))
                        metadata.FileName = SystemStateHelpers.CreateFileNameFromName(newFileName);
                                        
                    // Content is kept verbatim unless feeds or packages change, so content entered
                    // through import or replace is not re-serialized by a metadata-only update.
                    var newData = rawData.Data;                    
                    if (ContainsContentChange(changes))
                    {
                        // Content changes go through a parse, a modify and a re-serialize of the
                        // whole file.
                        var saltState = Serializer.StringSerializationProxy.Deserialize(rawData);
                        UpdateStateContent(ref saltState, changes);
                        newData = saltState.Serialize();
                    }
                    // CommitMessage is null when no change-description key was given.
                    var newGitItem = new StringItem
                    {                       
                        Data = newData,
                        CommitMessage = GetChangeDescription(changes),
                        Id = metadata.FileName
                    };
                    try
                    {
                        ReplaceGitItem(rawData, newGitItem);
                    }
                    catch (InternalException)
                    {
                        // Raised by ReplaceGitItem when another git file already has the new file
                        // name; no metadata has been written at that point.
                        throw new DuplicateStateException(metadata.Name);
                    }
                    // The whole metadata record is replaced only after the git write has
                    // succeeded.
                    _mongoDataProvider.Replace(item => item.Id == id, metadata);
                    return GetStateImplementation(id, null);
                }
            }
            catch (ProviderDuplicateKeyException<StringItem> exception)
            {
                _logger.Error("Update State - Duplicate state: {0}", exception.DuplicateItems.First().Id);
                // The exception carries a fixed error message rather than a file name.
                throw new DuplicateStateException(SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists.Message);
            }            
        }

        #region Private Methods
        /// <summary>
        /// Copies the name, description, distribution and architecture values found in the change
        /// set onto the record. A value of the wrong type becomes InvalidArgumentException, and a
        /// null value for a string key sets the field to null, because casting null to string
        /// succeeds.
        /// </summary>
        private void UpdateStateMetadata(ref SystemStateEntry state, Dictionary<string, object> changes)
        {
            try
            {
                object value;
                if (changes.TryGetValue(StateConstants.UpdateNameKey, out value))
                {
                    state.Name = (string)value;
                }
                if (changes.TryGetValue(StateConstants.UpdateDescriptionKey, out value))
                {
                    state.Description = (string)value;
                }
                if (changes.TryGetValue(StateConstants.UpdateDistributionKey, out value))
                {
                    state.Distribution = (StateDistribution)value;
                }
                if (changes.TryGetValue(StateConstants.UpdateArchitectureKey, out value))
                {
                    state.Architecture = (StateArchitecture)value;
                }
            }
            catch (InvalidCastException)
            {
                throw new InvalidArgumentException();
            }                     
            state.LastUpdatedTimestamp = DateTime.Now;
        }

        /// <summary>
        /// The values must be List&lt;Feed&gt; and List&lt;Package&gt; objects; other collection
        /// types, such as arrays, fail the cast and become InvalidArgumentException.
        /// </summary>
        private void UpdateStateContent(ref SaltStateEntry state, Dictionary<string, object> changes)
        {
            try
            {
                object value;
                if (changes.TryGetValue(StateConstants.UpdateFeedsKey, out value))
                {
                    state.SetFeeds((List<Feed>)value);
                }
                if (changes.TryGetValue(StateConstants.UpdatePackagesKey, out value))
                {
                    state.SetPackages((List<Package>)value);
                }
            }
            catch (InvalidCastException)
            {
                throw new InvalidArgumentException();
            }
        }

        /// <summary>
        /// Decides whether UpdateState must parse and re-serialize the git content.
        /// </summary>
        private bool ContainsContentChange(Dictionary<string, object> changes)
        {
            return changes.ContainsKey(StateConstants.UpdateFeedsKey) || changes.ContainsKey(StateConstants.UpdatePackagesKey);
        }

        /// <summary>
        /// Returns null when the key is absent; a non-string value becomes
        /// InvalidArgumentException.
        /// </summary>
        private string GetChangeDescription(Dictionary<string, object> changes)
        {
            try
            {
                object value;
                if (changes.TryGetValue(StateConstants.UpdateChangeDescriptionKey, out value))
                {
                    return (string)value;
                }
            }
            catch (InvalidCastException)
            {
                throw new InvalidArgumentException();
            }
            
            return null;
        }

        /// <summary>
        /// The returned name is later turned into a file name by the caller; null or empty means no
        /// rename.
        /// </summary>
        private string GetChangeName(Dictionary<string, object> changes)
        {
            try
            {
                object value;
                if (changes.TryGetValue(StateConstants.UpdateNameKey, out value))
                {
                    return (string)value;
                }
            }
            catch (InvalidCastException)
            {
                throw new InvalidArgumentException();
            }

            return null;
        }

        /// <summary>
        /// Takes no lock itself; the only id-to-file lookup for the export, history and replace
        /// paths, and it throws StateNotFoundException when there is no record.
        /// </summary>
        private string GetFileName(string stateId)
        {
            var state = _mongoDataProvider.Get(item => item.Id == stateId).FirstOrDefault();
            if (state == null)
            {
                throw new StateNotFoundException(stateId);
            }
            return state.FileName;
        }

        /// <summary>
        /// Writes newData over the git file oldData names, renaming first when the ids differ. For
        /// example, with old id "a", new id "b" and different data, "a" is replaced by "b" holding
        /// the old data under a rename commit, and then "b" is replaced by the new data under
        /// newData's commit message.
        /// </summary>
        private void ReplaceGitItem(StringItem oldData, StringItem newData)
        {
            if (string.IsNullOrEmpty(oldData.Id))
            {
                throw new InvalidArgumentException();
            }

            // When Equals reports the two items equal, nothing is written.
            if (oldData.Equals(newData))
            {
                return;
            }

            var id = oldData.Id;
            // An empty newData.Id means the file keeps its current name.
            if (!String.IsNullOrEmpty(newData.Id) && oldData.Id != newData.Id)
            {
                // Checks that the target name is free before renaming; a taken name raises
                // InternalException, which the callers turn into DuplicateStateException.
                if (_gitDataProvider.Get(item => item.Id == newData.Id).Any())
                {
                    throw new InternalException();
                }

                var commitMessage = newData.CommitMessage;
                // If only the name changes, the rename commit carries newData's own message; if
                // the content changes too, the rename gets its own message and the description
                // goes on the content commit.
                if (newData.Data != oldData.Data)
                {
                    commitMessage = CommitMessages.StateRenamed(oldData.Id, newData.Id);
                }

                _gitDataProvider.Replace(item => item.Id == id, new StringItem
                {
                    CommitMessage = commitMessage,
                    Data = oldData.Data,
                    Id = newData.Id
                });
                // The second Replace must look up the file under its new name.
                id = newData.Id;
            }
            _gitDataProvider.Replace(item => item.Id == id, newData);
        }

        /// <summary>
        /// Callers hold the lock. Builds a SystemState from the metadata record plus the parsed
        /// content of the requested version, throwing StateNotFoundException if either store lacks
        /// it.
        /// </summary>
        private SystemState GetStateImplementation(string id, string version)
        {
            var state = _mongoDataProvider.Get(item => item.Id == id).FirstOrDefault();
            if (state == null)
            {
                throw new StateNotFoundException(id, version);
            }

            var result = new SystemState { Metadata = state };
            var fileName = result.Metadata.FileName;
            var fileItem = _gitRevisionProvider.GetStateVersion(fileName, version);
            if (fileItem == null)
            {
                throw new StateNotFoundException(id, version);
            }
            
            // For a past version, the revision provider may return the file under the name it had
            // at that time.
            fileName = fileItem.Id;
            //it is done to not leak, bring git filename to the top level.
            if (fileName != state.FileName)
            {
                result.Metadata.FileName = fileName;
            }
            // Feeds, packages and the custom-content flag all come from parsing the content of
            // this one version.
            var saltState = new SaltStateEntry(fileItem.Data);
            result.Feeds = saltState.GetFeeds();
            result.Packages = saltState.GetPackages();
            result.ContainsExtraOperations = saltState.IsCustomState();
            return result;
        }

        /// <summary>
        /// Checks the combination only when at least one side changes, taking the unchanged side
        /// from the stored record. For example, stored (D1, A1) with only architecture A2 in the
        /// changes checks (D1, A2).
        /// </summary>
        private void CheckDistributionArchitectureChangeCombinationValidity(SystemStateEntry state, Dictionary<string, object> changes)
        {
            StateDistribution? newDistribution = null;
            StateArchitecture? newArchitecture = null;
            
            object value;
            if (changes.TryGetValue(StateConstants.UpdateDistributionKey, out value))
            {
                newDistribution = (StateDistribution)value;
            }
            if (changes.TryGetValue(StateConstants.UpdateArchitectureKey, out value))
            {
                newArchitecture = (StateArchitecture)value;
            }
            if (newDistribution != null && newArchitecture != null)
            {
                SystemStateHelpers.CheckDistributionArchitectureCombinationValidity((StateDistribution)newDistribution, (StateArchitecture)newArchitecture);
            }
            else if (newDistribution != null)
            {
                SystemStateHelpers.CheckDistributionArchitectureCombinationValidity((StateDistribution)newDistribution, state.Architecture);
            }
            else if (newArchitecture != null)
            {
                SystemStateHelpers.CheckDistributionArchitectureCombinationValidity(state.Distribution, (StateArchitecture)newArchitecture);
            }
        }
        #endregion
    }
}
