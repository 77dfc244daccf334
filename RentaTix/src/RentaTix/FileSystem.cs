using System;
using System.IO;
using System.Threading;
using TordeRel;
using UnityEngine;
using System.Collections;
using TordeRel.Coroutines;
using Debug = UnityEngine.Debug;
using System.Threading.Tasks;

namespace RentaTix
{
    /// <summary>
    /// Responsible for reading and writing to the file system on all the platforms.
    /// </summary>
    public class FileSystem : SyncInitializationBehaviour
    {
        private static FileSystem _instance;
        /// <summary>
        /// The default implementation that will handle reading and writing to the file system.
        /// </summary>
        private static IRentaTixImplementation implementation;
        /// <summary>
        /// Will begin initialization when the behaviour awakes.
        /// </summary>
        [SerializeField]
        private bool initializeOnAwake = false;
        [SerializeField]
        private bool logMessages = false;
        [SerializeField]
        private bool alwaysEnsureDirectoriesExists = false;
        private bool isInitialized;

        protected override void Awake()
        {
            _instance = this;
            if (this.initializeOnAwake)
            {
                StartCoroutine(Initialize());
            }
            base.Awake();
        }

        protected override void OnDestroyEx()
        {
            base.OnDestroyEx();
            if (implementation != null)
            {
                implementation.DeInitialize(new Async_Call());
            }
        }

        /// <summary>
        /// Begins initialization of the file system.
        /// This will find the default implementation.
        /// </summary>
        public IEnumerable Initialize()
        {
            if (isInitialized)
            {
                yield break;
            }
            if (SyncState != CustomCoroutines.SyncState.Running)
            {
                StartSyncronization(CustomCoroutines.SyncMode.StartNowSkipIfAlreadyRunning);
            }
            yield return WaitForServiceSync(this);
        }

        protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
        {
            if (isInitialized)
            {
                yield break;
            }
            implementation = GetFileSystemImplementation();
            Async_Call container = new Async_Call();
            implementation.Initialize(container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (container.result == RentaTixActionResult.Ok)
            {
                isInitialized = true;
                if (this.logMessages)
                {
                    Debug.Log("FileSystem initialized successfully. Implementation: " + implementation.ToString());
                }
            }
            else
            {
                Debug.LogError("Failed to initialize FileSystem!");
            }
        }

        /// <summary>
        /// The user specific path on the device;
        /// </summary>
        public static string GetUserPath()
        {
            return implementation.UserSpecificPath;
        }

        /// <summary>
        /// Reads a file asynchronously
        /// </summary>
        public static void ReadAllBytes(string filePath, Action<byte[], RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_ReadAllBytes(filePath, callback));
        }

        /// <summary>
        /// Reads a file synchronously
        /// </summary>
        public static RentaTixActionResult ReadAllBytesSync(string filePath, out byte[] bytes)
        {
            return _ReadAllBytesSync(filePath, out bytes);
        }

        public static async Task<Async_Get> ReadAllBytesAsync(string path)
        {
            Async_Get cont = new Async_Get { result = RentaTixActionResult.Working };

            _instance.StartCoroutine(_ReadAllBytes(path, (data, innerRes) =>
            {
                cont.result = innerRes;
                if (innerRes == RentaTixActionResult.Ok)
                {
                    cont.bytes = data;
                }
            }));

            while (cont.result == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return cont;
        }

        /// <summary>
        /// Writes a file asynchronously
        /// </summary>
        /// <param name="filePath">The file path to write to</param>
        /// <param name="bytes">The bytes to write to the file</param>
        /// <param name="callback">An callback invoked after write operation is finished</param>
        /// <param name="ensureDirectoryExists">Should we ensure that the directory exists?</param>
        public static void WriteAllBytes(string filePath, byte[] bytes,
            Action<RentaTixActionResult> callback, bool ensureDirectoryExists = false)
        {
            _instance.StartCoroutine(_WriteAllBytes(filePath, bytes, callback, ensureDirectoryExists));
        }

        /// <summary>
        /// Writes a file synchronously
        /// </summary>
        /// <param name="filePath">The file path to write to</param>
        /// <param name="bytes">The bytes to write to the file</param>
        /// <param name="ensureDirectoryExists">Should we ensure that the directory exists?</param>
        public static RentaTixActionResult WriteAllBytesSync(string filePath, byte[] bytes, bool ensureDirectoryExists = false)
        {
            return _WriteAllBytesSync(filePath, bytes, ensureDirectoryExists);
        }

        public static async Task<RentaTixActionResult> WriteAllBytesAsync(string path, byte[] bytes,
            bool ensureDirectoryExists = false)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_WriteAllBytes(path, bytes, innerRes => { res = innerRes; }, ensureDirectoryExists));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }


        /// <summary>
        /// Checks if a path exists.
        /// </summary>
        public static void Exists(string path, Action<RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_Exists(path, callback));
        }

        public static RentaTixActionResult ExistsSync(string path)
        {
            return _ExistsSync(path);
        }

        public static async Task<RentaTixActionResult> ExistsAsync(string path)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_Exists(path, innerRes => { res = innerRes; }));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }

        /// <summary>
        /// Deletes a file or a directory asynchronously.
        /// </summary>
        public static void Delete(string path, Action<RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_DeleteFile(path, callback));
        }

        /// <summary>
        /// Deletes a file or a directory synchronously.
        /// </summary>
        public static RentaTixActionResult DeleteSync(string path)
        {
            return _DeleteFileSync(path);
        }

        /// <summary>
        /// Deletes a file or a directory and returns a task with the result.
        /// </summary>
        public static async Task<RentaTixActionResult> DeleteAsync(string path)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_DeleteFile(path, innerRes => { res = innerRes; }));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }

        /// <summary>
        /// Creates a directory in a certain path;
        /// </summary>
        public static void DirectoryCreate(string path, Action<RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_DirectoryCreate(path, callback));
        }

        public static RentaTixActionResult DirectoryCreateSync(string path)
        {
            return _DirectoryCreateSync(path);
        }

        public static async Task<RentaTixActionResult> DirectoryCreateAsync(string path)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_DirectoryCreate(path, innerRes => { res = innerRes; }));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }

        /// <summary>
        /// Checks if a directory exists
        /// </summary>
        public static void DirectoryExists(string path, Action<RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_DirectoryExists(path, callback));
        }

        public static RentaTixActionResult DirectoryExistsSync(string path)
        {
            return _DirectoryExistsSync(path);
        }

        public static async Task<RentaTixActionResult> DirectoryExistsAsync(string path)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_DirectoryExists(path, innerRes => { res = innerRes; }));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }

        /// <summary>
        /// Deletes a directory
        /// </summary>
        public static void DirectoryDelete(string path, Action<RentaTixActionResult> callback)
        {
            _instance.StartCoroutine(_DirectoryDelete(path, callback));
        }

        public static RentaTixActionResult DirectoryDeleteSync(string path)
        {
            return _DirectoryDeleteSync(path);
        }

        public static async Task<RentaTixActionResult> DirectoryDeleteAsync(string path)
        {
            RentaTixActionResult res = RentaTixActionResult.Working;
            _instance.StartCoroutine(_DirectoryDelete(path, innerRes => { res = innerRes; }));
            while (res == RentaTixActionResult.Working)
            {
                await Task.Yield();
            }
            return res;
        }

        private static IEnumerable _ReadAllBytes(string filePath, Action<byte[], RentaTixActionResult> callback)
        {
            if (callback == null)
            {
                Debug.LogError("Can't read form FileSystem without a callback");
                yield break;
            }
            yield return _instance.Initialize();
            Async_Get container = new Async_Get();
            implementation.ReadAllBytes(filePath, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_ReadAllBytes done. Result: " + container.result.ToString() + " filePath: " + filePath);
            }
            callback(container.bytes, container.result);
        }

        private static RentaTixActionResult _ReadAllBytesSync(string filePath, out byte[] bytes)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                bytes = null;
                return RentaTixActionResult.Error;
            }
            Async_Get container = new Async_Get();
            implementation.ReadAllBytes(filePath, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_ReadAllBytesSync done. Result: " + container.result.ToString() + " filePath: " + filePath);
            }
            bytes = container.bytes;
            return container.result;
        }

        private static IEnumerable _WriteAllBytes(string filePath, byte[] bytes, Action<RentaTixActionResult> callback, bool ensureDirectoryExists)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            if (ensureDirectoryExists || _instance.alwaysEnsureDirectoriesExists)
            {
                implementation.DirectoryCreate(Path.GetDirectoryName(filePath), container);
                while (container.result == RentaTixActionResult.Working)
                {
                    yield return null;
                }
                if (container.result == RentaTixActionResult.Error)
                {
                    if (callback != null)
                    {
                        callback(container.result);
                    }
                    yield break;
                }
                container.result = RentaTixActionResult.Working;
            }
            implementation.WriteAllBytes(filePath, bytes, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_WriteAllBytes done. Result: " + container.result.ToString() + " filePath: " + filePath);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _WriteAllBytesSync(string filePath, byte[] bytes, bool ensureDirectoryExists)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            if (ensureDirectoryExists || _instance.alwaysEnsureDirectoriesExists)
            {
                implementation.DirectoryCreate(Path.GetDirectoryName(filePath), container);
                while (container.result == RentaTixActionResult.Working)
                {
                    Thread.Sleep(0);
                }
                if (container.result == RentaTixActionResult.Error)
                {
                    return RentaTixActionResult.Error;
                }
                container.result = RentaTixActionResult.Working;
            }

            implementation.WriteAllBytes(filePath, bytes, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_WriteAllBytesSync done. Result: " + container.result.ToString() + " filePath: " + filePath);
            }
            return container.result;
        }

        private static IEnumerable _Exists(string path, Action<RentaTixActionResult> callback)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            implementation.Exists(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_Exists done. Result: " + container.result.ToString() + " filePath: " + path);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _ExistsSync(string path)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            implementation.Exists(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_ExistsSync done. Result: " + container.result.ToString() + " filePath: " + path);
            }
            return container.result;
        }

        private static IEnumerable _DeleteFile(string path, Action<RentaTixActionResult> callback)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            implementation.Delete(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DeleteFile done. Result: " + container.result.ToString() + " filePath: " + path);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _DeleteFileSync(string path)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            implementation.Delete(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DeleteFileSync done. Result: " + container.result.ToString() + " filePath: " + path);
            }
            return container.result;
        }

        private static IEnumerable _DirectoryCreate(string path, Action<RentaTixActionResult> callback)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            implementation.DirectoryCreate(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryCreate done. Result: " + container.result.ToString() + " path: " + path);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _DirectoryCreateSync(string path)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            implementation.DirectoryCreate(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryCreateSync done. Result: " + container.result.ToString() + " path: " + path);
            }
            return container.result;
        }

        private static IEnumerable _DirectoryExists(string path, Action<RentaTixActionResult> callback)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            implementation.DirectoryExists(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryExists done. Result: " + container.result.ToString() + " path: " + path);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _DirectoryExistsSync(string path)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            implementation.DirectoryExists(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryExistsSync done. Result: " + container.result.ToString() + " path: " + path);
            }
            return container.result;
        }

        private static IEnumerable _DirectoryDelete(string path, Action<RentaTixActionResult> callback)
        {
            yield return _instance.Initialize();
            Async_Call container = new Async_Call();
            implementation.DirectoryDelete(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                yield return null;
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryDelete done. Result: " + container.result.ToString() + " path: " + path);
            }
            if (callback != null)
            {
                callback(container.result);
            }
        }

        private static RentaTixActionResult _DirectoryDeleteSync(string path)
        {
            if (!_instance.isInitialized)
            {
                Debug.LogError("Filesystem not initialized");
                return RentaTixActionResult.Error;
            }
            Async_Call container = new Async_Call();
            implementation.DirectoryDelete(path, container);
            while (container.result == RentaTixActionResult.Working)
            {
                Thread.Sleep(0);
            }
            if (_instance.logMessages)
            {
                Debug.Log("_DirectoryDeleteSync done. Result: " + container.result.ToString() + " path: " + path);
            }
            return container.result;
        }

        private IRentaTixImplementation GetFileSystemImplementation()
        {
#if (UNITY_STANDALONE || UNITY_EDITOR)
            return new MonoFileSystemHandler();
#elif UNITY_SWITCH
            return new SwitchFileSystemHandler();
#elif UNITY_IOS
            return FindObjectOfType(typeof(iCloudFileSystemHandler)) as iCloudFileSystemHandler;
#else
            return null;
#endif
        }
    }
}
