/*
 * Receives transfer and write commands as TransferData and WriteData notifications.
 */
namespace Velledex.UIPHosting
{
    public interface IUipCommandObserver
    {
        void NotifyTransferCommand(TransferData transferData);
        void NotifyWriteCommand(WriteData writeData);
    }
}
