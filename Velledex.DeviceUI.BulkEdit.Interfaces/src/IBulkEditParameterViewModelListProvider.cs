using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// Gives the parameters a bulk-edit screen lists, for one node.
    /// </summary>
    public interface IBulkEditParameterViewModelListProvider : IDisposable
    {
        /// <summary>
        /// The browse path of the node whose parameters are listed.
        /// </summary>
        string NodeBrowsePath { get; }

        /// <summary>
        /// The parameters shown in the "other parameters" tab (null when there are none).
        /// </summary>
        List<IParameterBase> GetOtherParameters();

        /// <summary>
        /// The parameters marked for transfer (null when there are none).
        /// </summary>
        List<IParameterBase> GetForTransferParameters();
    }
}
