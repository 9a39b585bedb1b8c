/*
 * Maps a BulkEditType to the top-level bulk edit menu view model that serves as its renderer. The
 * caller's parameter view model factory, list provider and host callback are passed along with the
 * logger held since construction.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
using Velledex.DeviceUI.BulkEdit.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Bootstrapping
{
    /// <summary>
    /// Bootstrapper for all viewmodels related to Bulk Edit.
    /// </summary>
    public class BulkEditBootstrapper : IBulkEditBootstrapper
    {
        #region || Data Members ||

        private readonly ILogger m_Logger;

        #endregion

        /// <summary>
        /// A null logger throws at once, so each view model built later gets the same non-null
        /// logger.
        /// </summary>
        public BulkEditBootstrapper(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            m_Logger = logger;
        }

        #region || IBulkEditBootstrapper members ||

        /// <summary>
        /// The three collaborators are passed through unchecked, and a new view model is created on
        /// every call.
        /// </summary>
        public IBulkEditUidRenderer Bootstrap(BulkEditType type, IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory, 
                                              IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider, IBulkEditHostCallback hostCallback)
        {
            IBulkEditUidRenderer bulkEditUidRenderer = null;

            // Only OtherParameters and TransferParameters are mapped. Any other value leaves the
            // renderer null, and that null is returned to the caller without an error.
            switch (type)
            {
                case BulkEditType.OtherParameters:
                    bulkEditUidRenderer = new TopLevelBulkEditOtherParametersMenuViewModel(bulkEditParameterViewModelFactory, bulkEditParameterViewModelListProvider, hostCallback, m_Logger);
                    break;
                case BulkEditType.TransferParameters:
                    bulkEditUidRenderer = new TopLevelBulkEditForTransferMenuViewModel(bulkEditParameterViewModelFactory, bulkEditParameterViewModelListProvider, hostCallback, m_Logger);
                    break;
            }

            return bulkEditUidRenderer;
        }

        #endregion
    }
}
