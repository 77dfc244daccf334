using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RentaTix
{
    /// <summary>
    /// Shows the local and the cloud save while the handler waits for a decision, with a button to
    /// keep each.
    /// </summary>
    public class iCloudDialog : iCloudDialogEventHandler
    {
        private iCloudFileSystemHandler handler;

        private bool isVisible;

        public override void OnDialogShown()
        {
            handler = FindObjectOfType(typeof(iCloudFileSystemHandler)) as iCloudFileSystemHandler;
            isVisible = true;
        }

        /// <summary>
        /// A decision applied after initialization reloads the active scene, so the game reads its
        /// save again.
        /// </summary>
        public override IEnumerable OnDecisionApplied(iCloudFileSystemHandler.DialogInfo.Decision decision, bool isAfterInitialization)
        {
            isVisible = false;
            if (isAfterInitialization)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            yield break;
        }

        private void OnGUI()
        {
            if (!isVisible || handler == null || handler.dialogInfo == null)
                return;
            var dialogInfo = handler.dialogInfo;
            GUI.Label(new Rect(20, 20, 600, 30), "The save on this device and the one in the cloud differ.");
            GUI.Label(new Rect(20, 60, 600, 30), "This device: " + dialogInfo.localFile);
            GUI.Label(new Rect(20, 100, 600, 30), "Cloud: " + dialogInfo.cloudFile);
            if (GUI.Button(new Rect(20, 140, 200, 40), "Keep this device's save"))
                dialogInfo.decision = iCloudFileSystemHandler.DialogInfo.Decision.KeepLocal;
            if (GUI.Button(new Rect(240, 140, 200, 40), "Keep the cloud save"))
                dialogInfo.decision = iCloudFileSystemHandler.DialogInfo.Decision.KeepCloud;
        }
    }
}
