/*
 * Table container view model that hands its item, logger, notification service, layout factory and
 * event aggregator to the base container with the flag false and logs its type name when built.
 * CreateLayoutManager asks the factory for a layout manager built from the inherited LayoutRule.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public class TableContainerViewModel : ContainerViewModel, ITableContrainerViewModel
    {
        #region Constructors

        public TableContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator, false)
        {
            Logger.Log(new LogEntry($"{GetType().Name}"));
        }

        #endregion

        #region Methods

        public void CreateLayoutManager()
        {
            // Each call replaces LayoutManager with a new instance from the factory.
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        #endregion
    }
}
