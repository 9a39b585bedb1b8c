/*
 * Disposable service that reports edit and save state, runs a save or cancel operation described
 * by its data, and asynchronously answers whether a selection change may proceed.
 */
using System;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ISaveCancelServices : IDisposable
    {
        bool IsEditInProgress { get; }

        bool HasAnySaveBeenMade { get; }

        Task<CCS.Common.Status.Status> HandleServiceOperation(ISaveCancelData saveCancelData);

        Task<bool> CanProceedWithSelectionChangeSaveOperation(ISaveCancelData saveCancelData);
    }
}
