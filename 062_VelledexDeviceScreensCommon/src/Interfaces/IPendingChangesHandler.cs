/*
 * Says whether pending changes exist and saves or discards them for a transfer.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IPendingChangesHandler
    {
        bool ContainsPendingChanges();

        void SavePendingChangesForTransfer(SaveTransferConfigData saveData);

        void DiscardPendingChangesForTransfer(CancelChangesData cancelData);
    }
}
