using System;
using System.IO;
using System.Threading.Tasks;
using TordeRel;
using UnityEngine;

namespace RentaTix
{
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Copies a file from a location to another location.
        /// This is available because File.Copy causes crashes sometimes.
        /// </summary>
        public static async Task<RentaTixActionResult> CopyFileAsync(string source, string destination)
        {
            // Goes through FileSystem, so the source path gets the implementation's rooting and
            // waits for initialization first.
            Async_Get container = await FileSystem.ReadAllBytesAsync(source);

            // Only Error stops the copy; any other finished result passes container.bytes on to
            // the write.
            if (container.result == RentaTixActionResult.Error)
            {
                return RentaTixActionResult.Error;
            }

            // ensureDirectoryExists is not passed, so folder creation depends on
            // alwaysEnsureDirectoriesExists or the implementation.
            RentaTixActionResult res = await FileSystem.WriteAllBytesAsync(destination, container.bytes);

            if (res == RentaTixActionResult.Error)
            {
                return RentaTixActionResult.Error;
            }
            return RentaTixActionResult.Ok;
        }

        /// <summary>
        /// Moves a file from a location to anoter. This is a more safe implementation using
        /// RentaTix and copying the file content then deleting source instead of moving it.
        /// Moves a file from one location to another. Uses a Read-Write and delete method in case File.Move crashes.
        /// </summary>
        public static async Task<RentaTixActionResult> MoveFileAsync(string source, string destination)
        {
            // File.Move throws if the destination already exists, so the destination is deleted
            // first; that delete's result is ignored.
            try
            {
                //delete old file for a better Move chance
                await FileSystem.DeleteAsync(destination);

                // File.Move takes the paths as given, without the implementation's rooting of
                // relative paths.
                System.IO.File.Move(source, destination);
                return RentaTixActionResult.Ok;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[FileSystemExtensions]: Error moving file. Using Read-Write approach. {0}", e);
            }

            //Read Write approach in case File.Move fails:
            if (await CopyFileAsync(source, destination) == RentaTixActionResult.Ok)
            {
                // The source is deleted only after a successful copy, and that delete's result
                // becomes the move's result.
                return await FileSystem.DeleteAsync(source);
            }

            return RentaTixActionResult.Error;
        }
    }
}
