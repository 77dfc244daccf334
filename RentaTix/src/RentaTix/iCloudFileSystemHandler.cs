/*
 * Stores files under the persistent data path with a Tail appended, mirrors them to the iCloud
 * container through Prime31ICloud, and reconciles one masterFile between the two copies.
 * AsyncInitialize gets the Prime31ICloud component and the dialog handler, runs and awaits a first
 * Sync, then subscribes to the container's change events and sets state Ready. Public operations
 * act only in Ready and otherwise report Error at once; reconciliation passes set Syncing or Busy,
 * and a try/finally puts Ready back. Copies are judged equal by tail checksum and timestamp; a
 * cloud tail recorded in CloudHistory lets local win, and anything else shows a dialog whose
 * decision, set on dialogInfo from outside, picks the surviving copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Coroutines;
using TordeRel.Math;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace RentaTix
{
    public class iCloudFileSystemHandler : SyncInitializationBehaviour, IRentaTixImplementation
    {
        /// <summary>
        /// Only Ready lets public operations and change events through; the other values mark setup
        /// or a reconciliation pass in progress.
        /// </summary>
        private enum SystemState
        {
            Disabled,
            Initializing,
            Syncing,
            Ready,
            Busy,
            ShowingDialog,
            ApplyingDecision
        }

        /// <summary>
        /// Published on dialogInfo while ShowDialog waits; outside code ends the wait by setting
        /// decision to something other than Pending.
        /// </summary>
        public class DialogInfo
        {
            public enum Decision
            {
                Pending,
                KeepLocal,
                KeepCloud
            }

            public ContentWithTail localFile;

            public ContentWithTail cloudFile;

            public Decision decision;
        }

        private Prime31ICloud prime31ICloud;

        private SystemState _systemState;

        /// <summary>
        /// Assigning the current value is ignored; each real change is logged as old → new.
        /// </summary>
        private SystemState systemState
        {
            get { return _systemState; }
            set
            {
                if (systemState == value) return;
                var oldState = _systemState;
                _systemState = value;
                Log(oldState + " → " + systemState);
            }
        }

	    /// <summary>
	    /// When false, initialization reports Ok without reaching Prime31ICloud or changing the
	    /// state.
	    /// </summary>
	    public bool enableCloud = true;

	    public string UserSpecificPath
	    {
		    get
		    {
			    // Callers' names are appended to this by plain concatenation, hence the trailing
			    // slash.
			    return Application.persistentDataPath + "/";
		    }
	    }

        public DialogInfo dialogInfo;

        private static string _persistentDataPath;

        /// <summary>
        /// Adler-32 of the content last written by WriteAllBytes, per name; an entry is dropped
        /// whenever the file is written by reconciliation or deleted, so the next save always
        /// reaches disk.
        /// </summary>
        private Dictionary<string, uint> previousContentChecksums = new Dictionary<string, uint>();

        /// <summary>
        /// The only file the reconciliation passes look at; other files reach the cloud only when
        /// written or deleted while it is available.
        /// </summary>
        public string masterFile;

        private iCloudDialogEventHandler dialogEventHandler;

        public void Initialize(Async_Call container)
        {
            Log("Initializing iCloud Filesystem");
            // The result arrives later: container.result is set only when AsyncInitialize
            // finishes.
            StartCoroutine(AsyncInitialize(container));
        }

        private IEnumerable AsyncInitialize(Async_Call container)
        {
            if (!enableCloud)
            {
                Log("Cloud is disabled for this Platform");
                container.result = RentaTixActionResult.Ok;
                yield break;
            }

            systemState = SystemState.Initializing;

            prime31ICloud = GetComponent<Prime31ICloud>();
            prime31ICloud.Initialize();

            // The handler is obtained before syncing because Sync may show a dialog, which calls
            // it.
            yield return GetService(out dialogEventHandler);

            StartSyncronization(CustomCoroutines.SyncMode.Incremental);
            // The first pass completes before the change events are subscribed, so none of them
            // can start a second pass meanwhile.
            yield return WaitForServiceSync(this);

            prime31ICloud.FileSystemChanged += OnFileSystemChanged;
            prime31ICloud.FileSystemAvailabilityChanged += OnFileSystemAvailabilityChanged;

            systemState = SystemState.Ready;

            container.result = RentaTixActionResult.Ok;
        }

        protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
        {
            systemState = SystemState.Syncing;
            // Every exit leaves the state set to Ready: this one, before the try, sets it itself.
            if (string.IsNullOrEmpty(masterFile))
            {
                LogError("No master file defined");
                systemState = SystemState.Ready;
                yield break;
            }

            try
            {
                if (!prime31ICloud.FileSystemIsAvailable)
                {
                    Log("Cloud is unavailable");
                    yield break;
                }

                // Exists also counts a placeholder not yet downloaded; ReadAllBytes then waits for
                // the real file.
                if (!prime31ICloud.Exists(masterFile))
                {
                    Log(masterFile + " does not exist in cloud");
                    yield break;
                }

                var getCloudFile = new Async_Get();
                yield return prime31ICloud.ReadAllBytes(masterFile, getCloudFile);
                // Either copy may lack a tail; the branches below check tail for null before using
                // it.
                var cloudFile = ContentWithTail.GetContentWithTailOrWithout(getCloudFile.bytes);
                LogFile("Cloud", cloudFile);

                var localFilePath = UserSpecificPath + masterFile;
                if (!File.Exists(localFilePath))
                {
                    Log("Cloud → Local");
                    // No local copy: the cloud copy is adopted, its tail set or updated to local
                    // before the same bytes go to both places; CloudHistory is not touched here.
                    if (cloudFile.tail == null)
                        cloudFile.SetLocalTail();
                    else
                        cloudFile.UpdateTailToLocal();
                    WriteToCloudAndLocal(masterFile, cloudFile.contentWithTail);
                    yield break;
                }

                var localFile = ContentWithTail.GetContentWithTailOrWithout(File.ReadAllBytes(localFilePath));
                LogFile("Local", localFile);

                // Unless both sides have tails, only two untailed copies of equal length and
                // identical bytes count as equal; every other case, such as a tailed cloud copy
                // against an untailed local one, goes to the dialog.
                if (localFile.tail == null || cloudFile.tail == null)
                {
                    // At least one file has no tail
                    if (localFile.tail == null && cloudFile.tail == null
                        && localFile.content.Length == cloudFile.content.Length)
                    {
                        // Both have no tail, but the same length. Check content
                        for (var i = 0; i < localFile.content.Length; i++)
                            if (localFile.content[i] != cloudFile.content[i])
                            {
                                yield return ShowDialog(localFile, cloudFile, false);
                                yield break;
                            }

                        // The contents are the same
                        Log("Local == Cloud");
                        yield break;
                    }

                    // Unequal content
                    yield return ShowDialog(localFile, cloudFile, false);
                    yield break;
                }

                // Same checksum and same timestamp are taken as the same save, whatever the device
                // name.
                if (localFile.tail.contentChecksum == cloudFile.tail.contentChecksum
                    && localFile.tail.timestamp == cloudFile.tail.timestamp)
                {
                    Log("Local == Cloud");
                    yield break;
                }

                // A cloud tail absent from CloudHistory for this file means the cloud holds a
                // version this store never recorded, so the user decides.
                if (!CloudHistory.ContainsChecksum(masterFile, cloudFile.tail))
                {
                    yield return ShowDialog(localFile, cloudFile, false);
                    yield break;
                }

                // The cloud version is a recorded one, so the local copy is kept, written to both
                // places, and its tail recorded too.
                Log("Local → Cloud");
                WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
                CloudHistory.UpdateChecksum(masterFile, localFile.tail);
            }
            finally
            {
                // Runs on every exit from the try, including after a dialog, so ShowingDialog and
                // ApplyingDecision always end in Ready.
                systemState = SystemState.Ready;
            }
        }

        /// <summary>
        /// isAfterInitialization is passed through to the handler unchanged: false from Sync, true
        /// from a change pass.
        /// </summary>
        private IEnumerable ShowDialog(ContentWithTail localFile, ContentWithTail cloudFile, bool isAfterInitialization)
        {
            dialogInfo = new DialogInfo
            {
                localFile = localFile,
                cloudFile = cloudFile,
                decision = DialogInfo.Decision.Pending
            };

            systemState = SystemState.ShowingDialog;

            SetChanged();

            Log("Showing dialog");
            dialogEventHandler.OnDialogShown();
            // Polls once a frame with no timeout; only an outside assignment to decision ends the
            // wait.
            while (dialogInfo.decision == DialogInfo.Decision.Pending)
                yield return null;

            var decision = dialogInfo.decision;
            Log("Decision: " + decision);
            // Cleared before the copy is written, so the dialog data is gone while
            // ApplyingDecision runs.
            dialogInfo = null;

            systemState = SystemState.ApplyingDecision;
            SetChanged();

            if (decision == DialogInfo.Decision.KeepLocal)
            {
                // KeepLocal also records the rejected cloud tail, so if that same cloud version is
                // seen again it counts as known and local is pushed without asking.
                if (cloudFile.tail != null)
                    CloudHistory.UpdateChecksum(masterFile, cloudFile.tail);
                if (localFile.tail == null)
                    localFile.SetLocalTail();
                Log("Local → Cloud");
                WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
                CloudHistory.UpdateChecksum(masterFile, localFile.tail);
                yield return dialogEventHandler.OnDecisionApplied(decision, isAfterInitialization);
            }
            else
            {
                // KeepCloud rewrites the cloud copy with a local tail and writes it to both
                // places; no CloudHistory entry is made on this branch.
                if (cloudFile.tail == null)
                    cloudFile.SetLocalTail();
                else
                    cloudFile.UpdateTailToLocal();
                Log("Cloud → Local");
                WriteToCloudAndLocal(masterFile, cloudFile.contentWithTail);
                yield return dialogEventHandler.OnDecisionApplied(decision, isAfterInitialization);
            }
        }

        private void FileSystemBecameAvailableOrContentChanged()
        {
            // Busy is set before the coroutine starts, so events and public operations arriving in
            // between are refused.
            systemState = SystemState.Busy;
            StartCoroutine(AsyncFileSystemBecameAvailableOrContentChanged());
        }

        private IEnumerable AsyncFileSystemBecameAvailableOrContentChanged()
        {
            try
            {
                // No local copy yet: the sync takes the cloud copy, as at start.
                if (!File.Exists(UserSpecificPath + masterFile))
                {
                    yield return Sync(CustomCoroutines.SyncMode.Incremental);
                    yield break;
                }
                var localFileBytes = File.ReadAllBytes(UserSpecificPath + masterFile);
                var localFile = ContentWithTail.GetContentWithTailOrWithout(localFileBytes);
                LogFile("Local", localFile);

                // Cloud copy missing: local is pushed, tailed if needed, and its tail recorded.
                if (!prime31ICloud.Exists(masterFile))
                {
                    // Local file exists, but cloud doesn't
                    if (localFile.tail == null)
                        localFile.SetLocalTail();
                    Log("Local → Cloud");
                    WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
                    CloudHistory.UpdateChecksum(masterFile, localFile.tail);
                    yield break;
                }

                var getCloudFile = new Async_Get();
                yield return prime31ICloud.ReadAllBytes(masterFile, getCloudFile);
                var cloudFile = ContentWithTail.GetContentWithTailOrWithout(getCloudFile.bytes);
                LogFile("Cloud", cloudFile);

                // Unlike Sync, untailed copies are not compared byte by byte here; they fall
                // through to the history check or the dialog.
                if (localFile.tail != null && cloudFile.tail != null
                    && localFile.tail.contentChecksum == cloudFile.tail.contentChecksum
                    && localFile.tail.timestamp == cloudFile.tail.timestamp)
                {
                    Log("Local == Cloud");
                    yield break;
                }

                // A cloud tail found in CloudHistory lets local win, as in Sync.
                if (cloudFile.tail != null && CloudHistory.ContainsChecksum(masterFile, cloudFile.tail))
                {
                    if (localFile.tail == null)
                        localFile.SetLocalTail();
                    Log("Local → Cloud");
                    WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
                    CloudHistory.UpdateChecksum(masterFile, localFile.tail);
                    yield break;
                }

                yield return ShowDialog(localFile, cloudFile, true);
            }
            finally
            {
                // Every exit, including a dialog or the nested Sync, ends in Ready.
                systemState = SystemState.Ready;
            }
        }


        /// <summary>
        /// Only reports Ok; event subscriptions and the Prime31ICloud component are left as they
        /// are.
        /// </summary>
        public void DeInitialize(Async_Call container)
        {
            container.result = RentaTixActionResult.Ok;
        }

        /// <summary>
        /// Example: saving bytes A twice writes once, since the second call finds A's checksum
        /// stored for this name and returns Ok; saving B, then A again, writes both times.
        /// </summary>
        public void WriteAllBytes(string fileName, byte[] content, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("WriteAllBytes");
                container.result = RentaTixActionResult.Error;
                return;
            }

            var checksum = Adler32.ComputeChecksum(content);
            // Skips writing when content matches this file's last save by Adler-32.
            uint previousContentChecksum;
            if (previousContentChecksums.TryGetValue(fileName, out previousContentChecksum) && previousContentChecksum == checksum)
            {
                Log("File has not changed.");
                container.result = RentaTixActionResult.Ok;
                return;
            }

            // Each write gets a new tail: content checksum, current UTC time and this device's
            // name cut to 64 characters.
            var contentWithTail = new ContentWithTail
            {
                content = content,
                tail = new Tail {contentChecksum = checksum, timestamp = DateTime.UtcNow, deviceName = Tail.GetDeviceName()}
            };
            LogFile("Local", contentWithTail);
            var contentWithTailBytes = contentWithTail.contentWithTail;
            // Creates the local parent folder for nested names like 'saves/slot1.dat';
            // Prime31ICloud.WriteAllBytes makes the cloud folders itself.
            var directory = System.IO.Path.GetDirectoryName(UserSpecificPath + fileName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            // While the cloud is unavailable only the local copy is written and no history entry
            // is made.
            if (prime31ICloud.FileSystemIsAvailable)
            {
                prime31ICloud.WriteAllBytes(fileName, contentWithTailBytes);
                CloudHistory.UpdateChecksum(fileName, contentWithTail.tail);
            }
            WriteToLocal(fileName, contentWithTailBytes);
            // Stored only after both writes, so if one of them throws no entry is left and the
            // next identical save tries again.
            previousContentChecksums[fileName] = checksum;
            container.result = RentaTixActionResult.Ok;
        }

        private void WriteToLocal(string fileName, byte[] contentWithTail)
        {
            File.WriteAllBytes(UserSpecificPath + fileName, contentWithTail);
        }

        private void WriteToCloudAndLocal(string filename, byte[] contentWithTail)
        {
            // Dropped because disk now holds bytes not produced by WriteAllBytes; the next save
            // with any content is written.
            previousContentChecksums.Remove(filename);
            prime31ICloud.WriteAllBytes(filename, contentWithTail);
            WriteToLocal(filename, contentWithTail);
        }

        /// <summary>
        /// Reads the local copy only, synchronously; a missing file gives Error with bytes unset.
        /// </summary>
        public void ReadAllBytes(string fileName, Async_Get container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("ReadAllBytes");
                container.result = RentaTixActionResult.Error;
                return;
            }

            if (!File.Exists(UserSpecificPath + fileName))
            {
                container.result = RentaTixActionResult.Error;
                return;
            }
            // The tail that WriteAllBytes appended is not part of the caller's data.
            container.bytes = ContentWithTail.GetContentWithTailOrWithout(File.ReadAllBytes(UserSpecificPath + fileName)).content;
            container.result = RentaTixActionResult.Ok;
        }

        public void Delete(string fileName, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("DeleteFile");
                container.result = RentaTixActionResult.Error;
                return;
            }

            var absolutePath = UserSpecificPath + fileName;
            // Ok is set first, so deleting a missing file still succeeds.
            container.result = RentaTixActionResult.Ok;
            if (!File.Exists(absolutePath))
                return;

            File.Delete(absolutePath);
            previousContentChecksums.Remove(fileName);
            if (!prime31ICloud.FileSystemIsAvailable)
                return;

            // The cloud name is recomputed from the absolute path with GetRelativePath.
            var relativePath = GetRelativePath(absolutePath);
            Debug.Log("Cloud: Deleting " + relativePath.Quoted() + " " + DateTime.Now);
            prime31ICloud.Delete(relativePath);
        }

        /// <summary>
        /// Looks only at the local copy; absent is reported as Error, not as a separate false
        /// value.
        /// </summary>
        public void Exists(string fileName, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("Exists");
                container.result = RentaTixActionResult.Error;
                return;
            }
            if (File.Exists(UserSpecificPath + fileName))
            {
                container.result = RentaTixActionResult.Ok;
                return;
            }
            container.result = RentaTixActionResult.Error;
        }

        public void DirectoryCreate(string path, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("CreateDirectory");
                container.result = RentaTixActionResult.Error;
                return;
            }

            if (!Directory.Exists(UserSpecificPath + path))
                Directory.CreateDirectory(UserSpecificPath + path);

            container.result = RentaTixActionResult.Ok;
        }

        public void DirectoryExists(string path, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("DirectoryExists");
                container.result = RentaTixActionResult.Error;
                return;
            }

            container.result = Directory.Exists(UserSpecificPath + path)
                ? RentaTixActionResult.Ok
                : RentaTixActionResult.Error;
        }

        public void DirectoryDelete(string path, Async_Call container)
        {
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("DirectoryDelete");
                container.result = RentaTixActionResult.Error;
                return;
            }

            // A missing directory counts as already deleted.
            if (!Directory.Exists(UserSpecificPath + path))
            {
                container.result = RentaTixActionResult.Ok;
                return;
            }

            // Cloud copies are removed file by file before the local tree is deleted, as their
            // names come from listing it; while the cloud is unavailable it is left alone.
            foreach (var file in Directory.GetFiles(UserSpecificPath + path, "*", System.IO.SearchOption.AllDirectories))
            {
                var relativePath = GetRelativePath(file);
                // The cache entry under the relative name is dropped, so a later save of that name
                // is written.
                previousContentChecksums.Remove(relativePath);
                if (!prime31ICloud.FileSystemIsAvailable)
                    continue;
                Debug.Log("Cloud: Deleting " + relativePath.Quoted() + " " + DateTime.Now);
                prime31ICloud.Delete(relativePath);
            }

            // Recursive delete of the local tree, after the cloud copies.
            Directory.Delete(UserSpecificPath + path, true);
            container.result = RentaTixActionResult.Ok;
        }

        private void OnFileSystemChanged()
        {
            // Events outside Ready are dropped, not queued.
            if (systemState != SystemState.Ready)
            {
                LogIgnoreBecauseOfState("Cloud Change");
                return;
            }

            FileSystemBecameAvailableOrContentChanged();
        }

        private void OnFileSystemAvailabilityChanged(bool isAvailable)
        {
            // Only becoming available starts a pass; losing availability is just logged.
            if (isAvailable)
            {
                Log("Cloud became available");
                if (systemState != SystemState.Ready)
                {
                    LogIgnoreBecauseOfState("Availability Change");
                    return;
                }
                FileSystemBecameAvailableOrContentChanged();
            }
            else
            {
                Log("Cloud became unavailable");
            }
        }

        /// <summary>
        /// Example: with persistent path '/data/app', '/data/app/saves/a b.dat' becomes 'saves/a
        /// b.dat'; UnescapeDataString undoes the '%20' that MakeRelativeUri produces. A path with
        /// another URI scheme throws ArgumentException.
        /// </summary>
        public static string GetRelativePath(string absolutePath)
        {
            var baseUri = new Uri(GetPersistentDataPath() + "/", UriKind.Absolute);
            var targetUri = new Uri(absolutePath, UriKind.Absolute);

            if (baseUri.Scheme != targetUri.Scheme)
                throw new ArgumentException();

            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).ToString());
        }

        public static string GetPersistentDataPath()
        {
            // Cached on first use with backslashes turned into forward slashes, so the base URI is
            // built from forward slashes on every platform.
            if (string.IsNullOrEmpty(_persistentDataPath))
            {
                // For some reason this is not allowed when initializing other objects
                _persistentDataPath = Application.persistentDataPath.Replace('\\', '/');
            }
            return _persistentDataPath;
        }

        // ReSharper disable once UnusedMember.Global
        public void CloudChanged()
        {
            // In the editor it starts a pass in any state; elsewhere only from Ready.
            if (systemState == SystemState.Ready || Application.isEditor)
                FileSystemBecameAvailableOrContentChanged();
        }

        public static void Log(string s)
        {
            Debug.Log("Cloud: " + s);
        }

        public static void LogError(string s)
        {
            Debug.LogError("Cloud: " + s);
        }

        private void LogFile(string context, ContentWithTail contentWithTail)
        {
            Debug.Log("Cloud: " + context + ": " + contentWithTail);
        }

        private void LogIgnoreBecauseOfState(string command)
        {
            // Logs the current state and the refused operation.
            Debug.Log("Cloud: " + systemState + ", ignoring " + command);
        }
    }
}
