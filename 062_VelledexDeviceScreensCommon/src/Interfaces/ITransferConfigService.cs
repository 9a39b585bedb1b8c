/*
 * Answers whether a transfer of the given type can be made.
 */
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ITransferConfigService
    {
        bool CanTransfer(TransferType transferType);
    }
}
