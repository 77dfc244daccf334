/*
 * Provides a file-system implementation in which every operation, Initialize included, sets Error
 * at once. UserSpecificPath and UserID both return empty strings. The implementation selection
 * shown in FileSystem never creates this class.
 */
using UnityEngine;
using System.Runtime;
using TordeRel;

namespace RentaTix
{
    /// <summary>
    /// Live enabled XBox One UWP implementation of filesystem.
    /// </summary>
    class XBoxLiveFileSystemHandlerUWP : IRentaTixImplementation
    {
        public string UserSpecificPath
        {
            get { return ""; }
        }

        public string UserID
        {
            // An empty string is returned for every call.
            get { return "";}
        }

        public void Initialize(Async_Call container)
        {
            // With Error here, FileSystem would log an initialization failure and stay
            // uninitialized.
            container.result = RentaTixActionResult.Error;
        }

        public void DeInitialize(Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void WriteAllBytes(string fileName, byte[] bytes, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void ReadAllBytes(string fileName, Async_Get container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void Delete(string fileName, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void Exists(string fileName, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void DirectoryCreate(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void DirectoryExists(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void DirectoryDelete(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }
    }
}
