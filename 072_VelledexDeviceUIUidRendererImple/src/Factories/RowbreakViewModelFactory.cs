/*
 * Supplies a row break view model for a UID node; the node's content plays no part, since every
 * call returns a fresh RowBreakViewModel built with no arguments.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class RowbreakViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A null logger throws ArgumentNullException.
        /// </summary>
        public RowbreakViewModelFactory(ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            this._logger = logger;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new RowBreakViewModel();
        }
    }
}
