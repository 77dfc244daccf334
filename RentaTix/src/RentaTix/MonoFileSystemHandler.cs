/*
 * Implements file access for the editor and standalone builds on System.IO. Every method finishes
 * before it returns and sets container.result along the way, so FileSystem's wait loops end on
 * their first check. A relative path is placed under Application.persistentDataPath by RootPath,
 * and a rooted path is used as given. Exists and DirectoryExists report a missing target as Error,
 * so Error means "not there" as well as failure. Caught exceptions become Error; all but the one
 * in DirectoryCreate are also logged.
 */
using System;
using System.IO;
using UnityEngine;

namespace RentaTix
{
    /// <summary>
    /// A simple implmentation of the filesytem for the editor.
    /// </summary>
    public class MonoFileSystemHandler : IRentaTixImplementation
    {
        public string UserSpecificPath
        {
            // The trailing "/" lets RootPath join a relative name by plain concatenation.
            get { return Application.persistentDataPath + "/"; }
        }

        public void Initialize(Async_Call container)
        {
            container.result = RentaTixActionResult.Ok;
        }

        public void DeInitialize(Async_Call container)
        {
            container.result = RentaTixActionResult.Ok;
        }

        private string RootPath(string path)
        {
            // For example, "saves/a.dat" becomes persistentDataPath + "/saves/a.dat", while
            // "/tmp/a.dat" is returned unchanged.
            return Path.IsPathRooted(path) ? path : UserSpecificPath + path;
        }

        public void WriteAllBytes(string fileName, byte[] bytes, Async_Call container)
        {
            fileName = RootPath(fileName);
            // The parent folder is created whatever ensureDirectoryExists was; a failed write
            // reports Error.
            try
            {
                string directory = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // fileName is already rooted here, so this second RootPath call returns it
                // unchanged.
                File.WriteAllBytes(RootPath(fileName), bytes);
                container.result = RentaTixActionResult.Ok;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[MonoFileSystemHandler]: {0}", ex);
                container.result = RentaTixActionResult.Error;
            }
        }

        public void ReadAllBytes(string fileName, Async_Get container)
        {
            try
            {
                container.bytes = File.ReadAllBytes(RootPath(fileName));
                container.result = RentaTixActionResult.Ok;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[MonoFileSystemHandler]: {0}", ex);
                container.result = RentaTixActionResult.Error;
            }
        }

        public void Delete(string fileName, Async_Call container)
        {
            try
            {
                // File.Delete does not throw for a missing file, so that case reports Ok.
                File.Delete(RootPath(fileName));
                container.result = RentaTixActionResult.Ok;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[MonoFileSystemHandler]: {0}", ex);
                container.result = RentaTixActionResult.Error;
            }
        }

        public void Exists(string path, Async_Call container)
        {
            // Checks files only, so a path naming a directory reports Error.
            container.result = File.Exists(RootPath(path)) ? RentaTixActionResult.Ok : RentaTixActionResult.Error;
        }

        public void DirectoryCreate(string path, Async_Call container)
        {
            path = RootPath(path);
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                container.result = RentaTixActionResult.Ok;
            }
            catch (System.Exception)
            {
                // This failure is not logged, unlike the other handlers here.
                container.result = RentaTixActionResult.Error;
            }
        }

        public void DirectoryExists(string path, Async_Call container)
        {
            path = RootPath(path);
            container.result = Directory.Exists(path) ? RentaTixActionResult.Ok : RentaTixActionResult.Error;
        }

        public void DirectoryDelete(string path, Async_Call container)
        {
            path = RootPath(path);
            try
            {
                // The true argument deletes the directory's contents as well.
                Directory.Delete(path, true);
                container.result = RentaTixActionResult.Ok;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[MonoFileSystemHandler]: {0}", ex);
                container.result = RentaTixActionResult.Error;
            }
        }
    }
}
