using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// The view model class for Submenu
    /// Derived from Layout Top Level MenuViewModel
    /// </summary>
    public class BulkEditLayoutTopLevelMenuViewModel : TopLevelMenuViewModel
    {
        /// <summary>
        /// for use with Statically defined Menus i.e. definitions do not include Layout constructs
        /// </summary>
        public BulkEditLayoutTopLevelMenuViewModel(IUid uidItem, ILayoutRuleFactory layoutRuleFactory, ILogger logger, IHostServices hostServices, ILayoutManagerFactory layoutManagerFactory, IRendererBehavior rendererBehavior, bool isReadOnly, Utilities.Common.ViewDataSource view, bool isWriteAsOnePopupAllowed, IEventAggregator eventAggregator)
            : base(uidItem, layoutRuleFactory, logger, hostServices, layoutManagerFactory, rendererBehavior, isReadOnly, view, isWriteAsOnePopupAllowed, eventAggregator, true) { }

        /// <summary>
        ///  For use with UIDs that have associated Layout Rules
        /// </summary>
        public BulkEditLayoutTopLevelMenuViewModel(IUidBase uidItem,
            ILayoutRuleFactory layoutRuleFactory, ILogger logger, IHostServices hostServices, ILayoutManagerFactory layoutManagerFactory, IRendererBehavior rendererBehavior, bool isReadOnly, Utilities.Common.ViewDataSource view, bool isWriteAsOnePopupAllowed, IEventAggregator eventAggregator)
            : base(uidItem, layoutRuleFactory, logger, hostServices, layoutManagerFactory, rendererBehavior, isReadOnly, view, isWriteAsOnePopupAllowed, eventAggregator, true) { }
    }
}
