/*
 * Wraps UID source nodes in chart source view models, passing along the host notification service
 * and logger given at construction.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;


namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class SourceViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private IActionNotificationService _hostActionNotificationService;

        /// <summary>
        /// Only the logger is checked; a null notification service is stored and handed to each
        /// view model.
        /// </summary>
        public SourceViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            this._logger = logger;
            this._hostActionNotificationService = hostActionNotificationService;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // A null node also fails this type test, so it raises ArgumentException instead of
            // reaching the view model.
            if (!(uidBaseNode is IUidSource))
            {
                throw new ArgumentException("uidBaseNode is not of type IUidSource!");
            }
            return new SourceViewModel(_hostActionNotificationService, (IUidSource)uidBaseNode, this._logger);
        }
    }
}
