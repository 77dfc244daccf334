/*
 * Watches an iCloud container folder and writes files into it for the handler that drives syncing.
 * Initialize must run first: it records the container path, the availability and a baseline
 * snapshot, and until then the per-frame Update does nothing. Each frame Update queries
 * availability afresh; a flip raises FileSystemAvailabilityChanged and takes a new baseline,
 * otherwise a snapshot string that differs from the last one raises FileSystemChanged.
 * WriteAllBytes and Delete retake the snapshot right after touching disk, so only changes made by
 * something else reach FileSystemChanged. Exists and reads also count a hidden '.name.icloud'
 * placeholder as the file, and ReadAllBytes waits for it to become real.
 */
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
        /// <summary>
        /// Cached availability; null means not yet queried, and Initialize and Update reset it to
        /// null so the next FileSystemIsAvailable read asks iCloudContainer again.
        /// </summary>
        private bool? isFileSystemAvailable = null;

        /// <summary>
        /// Availability as of the last raised event; Update compares the fresh value against it to
        /// detect a flip.
        /// </summary>
        private bool wasFileSystemAvailable;

        private bool isInitialized;

        /// <summary>
        /// The container's files and their write times as last seen, to notice changes.
        /// </summary>
        private string containerSnapshot;

	    public event Action FileSystemChanged;

	    public event Action<bool> FileSystemAvailabilityChanged;

	    public string icloudContainerPath { get; private set; }

	    public bool FileSystemIsAvailable
	    {
		    get
		    {
			    if (isFileSystemAvailable == null)
			    {
				    isFileSystemAvailable = iCloudContainer.IsAvailable();
			    }
			    return isFileSystemAvailable.Value;
		    }
	    }

	    public void Initialize()
	    {
            icloudContainerPath = iCloudContainer.path;
            isFileSystemAvailable = null;
            wasFileSystemAvailable = FileSystemIsAvailable;
            // Baseline taken after availability is known, so the first Update does not report the
            // files already present as a change.
            containerSnapshot = TakeSnapshot();
            isInitialized = true;
        }

        /// <summary>
        /// Polls the container once a frame: a change of availability, or else of its files,
        /// raises the matching event.
        /// </summary>
        private void Update()
        {
            if (!isInitialized)
                return;
            isFileSystemAvailable = null;
            if (FileSystemIsAvailable != wasFileSystemAvailable)
            {
                wasFileSystemAvailable = FileSystemIsAvailable;
                icloudContainerPath = iCloudContainer.path;
                containerSnapshot = TakeSnapshot();
                if (FileSystemAvailabilityChanged != null)
                    FileSystemAvailabilityChanged(wasFileSystemAvailable);
                // Returning here means a flip frame never also raises FileSystemChanged; the new
                // snapshot already absorbs any file differences.
                return;
            }
            var snapshot = TakeSnapshot();
            if (snapshot == containerSnapshot)
                return;
            containerSnapshot = snapshot;
            if (FileSystemChanged != null)
                FileSystemChanged();
        }

        private string TakeSnapshot()
        {
            // An unavailable container gives an empty snapshot, so while it stays gone the string
            // stays equal and no change fires.
            if (!FileSystemIsAvailable)
                return "";
            var files = Directory.GetFiles(icloudContainerPath, "*", SearchOption.AllDirectories);
            // Ordinal sort makes the string independent of listing order; each line is path,
            // write-time ticks and length, so rewriting a file that keeps its size still changes
            // its line.
            Array.Sort(files, StringComparer.Ordinal);
            var snapshot = new System.Text.StringBuilder();
            foreach (var file in files)
                snapshot.Append(file).Append(' ').Append(File.GetLastWriteTimeUtc(file).Ticks).Append(' ').Append(new FileInfo(file).Length).Append('\n');
            return snapshot.ToString();
        }

        private string GetCloudPath(string filename)
        {
            return Path.Combine(icloudContainerPath, filename);
        }

        /// <summary>
        /// Our own writes are taken into the snapshot, so they do not read as a change from
        /// elsewhere.
        /// </summary>
        public void WriteAllBytes(string filename, byte[] bytes)
        {
            if (!FileSystemIsAvailable)
                return;
            var path = GetCloudPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            containerSnapshot = TakeSnapshot();
        }

        /// <summary>
        /// Waits while the file is only pending, then fills get.
        /// </summary>
        public IEnumerator ReadAllBytes(string filename, Async_Get get)
        {
            var path = GetCloudPath(filename);
            // Yields one frame at a time while only the placeholder exists; if neither exists the
            // loop ends at once and get.result becomes Error. Availability is not checked here.
            while (!File.Exists(path) && ExistsOrIsPending(filename))
            {
                yield return null;
            }
            if (File.Exists(path))
            {
                get.bytes = File.ReadAllBytes(path);
                get.result = RentaTixActionResult.Ok;
            }
            else
            {
                get.result = RentaTixActionResult.Error;
            }
        }

        public void Delete(string filename)
        {
            // Exists is also true when only the placeholder exists; the real path is what gets
            // deleted, and the snapshot is retaken afterwards.
            if (!Exists(filename))
                return;
            File.Delete(GetCloudPath(filename));
            containerSnapshot = TakeSnapshot();
        }

        public bool Exists(string filename)
        {
	        return FileSystemIsAvailable && ExistsOrIsPending(filename);
        }

        private bool ExistsOrIsPending(string filename)
        {
            return File.Exists(GetCloudPath(filename)) || File.Exists(GetCloudPath(GetPendingFilename(filename)));
        }

        private string GetPendingFilename(string filename)
        {
            // For example 'save.dat' gives '.save.dat.icloud', looked up in the same container
            // folder.
            return "." + filename + ".icloud";
        }
    }
}
