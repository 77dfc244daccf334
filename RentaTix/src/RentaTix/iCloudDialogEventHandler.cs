/*
 * Conflict-dialog callbacks: OnDialogShown when a choice is needed; OnDecisionApplied, stepped as
 * a coroutine, once the chosen copy is written.
 */
using System.Collections;
using TordeRel;

namespace RentaTix
{
    public abstract class iCloudDialogEventHandler : InitializationBehaviour
    {
        public abstract void OnDialogShown();
        public abstract IEnumerable OnDecisionApplied(iCloudFileSystemHandler.DialogInfo.Decision decision, bool isAfterInitialization);
    }
}
