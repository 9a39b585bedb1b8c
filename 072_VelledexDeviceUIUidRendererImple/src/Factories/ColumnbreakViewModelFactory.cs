/*
 * Produces column break view models; the logger is the only dependency and must be non-null.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class ColumnbreakViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;

        public ColumnbreakViewModelFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        /// <summary>
        /// Every call returns a fresh ColumnBreakViewModel built with no arguments, whatever node
        /// is passed in.
        /// </summary>
        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new ColumnBreakViewModel();
        }
    }
}
