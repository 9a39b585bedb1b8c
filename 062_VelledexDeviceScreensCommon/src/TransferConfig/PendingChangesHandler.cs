using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.TransferConfig
{
    /// <summary>
    /// This handler is used to handle the pending changes in a tab view
    /// </summary>
    public class PendingChangesHandler : IPendingChangesHandler
    {
        #region Methods

        /// <summary>
        /// Determines whether the view contains pending changes
        /// </summary>
        /// <returns>Whether there are any pending changes </returns>
        public bool ContainsPendingChanges()
        {

            // A handler built without save/cancel services reports no pending changes instead of
            // throwing, so callers may probe any view.
            switch (_saveCancelServices)
            {
                case null:
                    return false;
            }
            if (_saveCancelServices.IsEditInProgress)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method is used to save the pending changes for transfer
        /// </summary>
        public void SavePendingChangesForTransfer(SaveTransferConfigData saveData)
        {
            // Unlike ContainsPendingChanges, this has no null guard; call it only after
            // ContainsPendingChanges returned true.
            _saveCancelServices.HandleServiceOperation(saveData);
        }

        /// <summary>
        /// This method is used to cancel the pending changes for transfer
        /// </summary>
        public void DiscardPendingChangesForTransfer(CancelChangesData cancelData)
        {
            // Same precondition as saving: the services must be non-null, so check
            // ContainsPendingChanges first.
            _saveCancelServices.HandleServiceOperation(cancelData);
        }
        #endregion
        #region Members
        private ISaveCancelServices _saveCancelServices;
        public PendingChangesHandler(ISaveCancelServices saveCancelServices)
        {
            _saveCancelServices = saveCancelServices;
        }
        #endregion
    }
}
