/*
 * Provides a file-system implementation whose operations all finish at once with Error, Initialize
 * included. Because Initialize fails, FileSystem logs the failure and stays uninitialized when it
 * selects this class on Switch. Exists and DirectoryExists go through helpers that always return
 * false, so they also report Error. UserSpecificPath returns the fixed "saveData:/" root.
 */
using System;
using TordeRel;
using UnityEngine;

namespace RentaTix
{
    /// <summary>
    /// Switch implementation of filesystem.
    /// </summary>
    public class SwitchFileSystemHandler : IRentaTixImplementation
    {
        private const string mountName = "saveData";
        private static Uri mountUri = new Uri("saveData:/");
        private static string saveDataPath = "saveData:/";

        public string UserSpecificPath
        {
            get { return saveDataPath; }
        }

        public void Initialize(Async_Call container)
        {
            // With Error here, FileSystem's synchronous calls refuse to run and return Error
            // themselves.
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

        public void Delete(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void Exists(string fileName, Async_Call container)
        {
            // _Exists returns false for any input, so this always sets Error.
            container.result = _Exists(fileName) ? RentaTixActionResult.Ok : RentaTixActionResult.Error;
        }

        bool _Exists(string path)
        {
            return false;
        }

        public void DirectoryCreate(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }

        public void DirectoryExists(string path, Async_Call container)
        {
            // _DirectoryExists returns false for any input, so this always sets Error.
            container.result = _DirectoryExists(path) ? RentaTixActionResult.Ok : RentaTixActionResult.Error;
        }

        bool _DirectoryExists(string path)
        {
            return false;
        }

        public void DirectoryDelete(string path, Async_Call container)
        {
            container.result = RentaTixActionResult.Error;
        }
    }
}
