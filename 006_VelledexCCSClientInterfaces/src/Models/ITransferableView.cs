/*
 * Declares a view whose configuration can be transferred to a chosen destination system and view,
 * returning a TransferConfigResult directly.
 */
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Client.Interfaces.Models
{
    public interface ITransferableView
    {
        TransferConfigResult TransferConfig(SystemId destinationSystemId, ViewEnum destinationViewEnum, bool ignorePreChecks);
    }
}
