/*
 * Creates tab control view models that depend only on the logger; the UID node passed to
 * CreateItemViewModel is ignored.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class TabControlViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        readonly ILogger _logger;

        
        /// <summary>
        /// Rejects a null logger with ArgumentNullException, so every view model receives a
        /// non-null logger.
        /// </summary>
        public TabControlViewModelFactory(ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }
            this._logger = logger;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new TabControlViewModel(this._logger);
        }
    }
}
