using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// Represents the top level menu for Write as one where the UID contains Menu.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class BulkEditWriteAsOneTopLevelMenuViewModel : WriteAsOneTopLevelMenuViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditWriteAsOneTopLevelMenuViewModel" /> class.
        /// </summary>
        /// <param name="uidItem">The UID item.</param>
        /// <param name="layoutRuleFactory">The layout rule factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="hostServices">The host services.</param>
        /// <param name="layoutManagerFactory">The layout manager factory.</param>
        /// <param name="isReadOnly">Read only item</param>
        /// <param name="nodeType">Determines whether it is parameter or command or submenu</param>
        /// <param name="isWriteAsOnePopupAllowed">The is write as one popup allowed.</param>
        /// <param name="parameterChangeNotificationCallback">The parameter change notification callback.</param>
        /// <param name="rendererBehavior">The renderer behavior indicating item behavior</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public BulkEditWriteAsOneTopLevelMenuViewModel(IParameterBase uidItem, ILayoutRuleFactory layoutRuleFactory, ILogger logger, IHostServices hostServices,
            ILayoutManagerFactory layoutManagerFactory, bool isReadOnly, ViewDataSource nodeType, bool isWriteAsOnePopupAllowed, IParameterValueChangeNotificationCallback parameterChangeNotificationCallback,
            IRendererBehavior rendererBehavior, IEventAggregator eventAggregator) : base(uidItem, layoutRuleFactory, logger, hostServices, layoutManagerFactory, isReadOnly, nodeType, isWriteAsOnePopupAllowed, parameterChangeNotificationCallback, rendererBehavior, eventAggregator)
        {
        }
    }
}
