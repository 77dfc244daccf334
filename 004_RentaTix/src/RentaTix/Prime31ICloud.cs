using System;
using System.Collections;
using System.IO;
using TordeRel;
using UnityEngine;
using File = System.IO.File;

namespace RentaTix
{
    public class Prime31ICloud : MonoBehaviour
    {
        private bool? isFileSystemAvailable = null;

        private bool wasFileSystemAvailable;

        private bool isInitialized;

	    public event Action FileSystemChanged;

	    public event Action<bool> FileSystemAvailabilityChanged;

	    public string icloudContainerPath { get; private set; }

	    /// <summary>
	    /// Always false as shown, so every cloud branch in the handler that checks this is skipped.
	    /// </summary>
	    public bool FileSystemIsAvailable
	    {
		    get
		    {
			    return false;
		    }
	    }

	    public void Initialize()
	    {
        }

        public void WriteAllBytes(string filename, byte[] bytes)
        {
        }

        /// <summary>
        /// Yields once and never fills get, so a caller reading get.bytes after it gets whatever
        /// the container held before.
        /// </summary>
        public IEnumerator ReadAllBytes(string filename, Async_Get get)
        {
	        yield return null;
        }

        public void Delete(string filename)
        {
        }

        public bool Exists(string filename)
        {
	        return false;
        }

        private bool ExistsOrIsPending(string filename)
        {
            return false;
        }

        private string GetPendingFilename(string filename)
        {
            // Name of the placeholder the cloud keeps for a file that is known but not yet
            // downloaded, e.g. "save.dat" gives ".save.dat.icloud".
            return "." + filename + ".icloud";
        }
    }
}
