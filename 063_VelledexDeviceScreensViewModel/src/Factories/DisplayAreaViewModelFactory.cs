using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DisplayArea;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Factories
{
    /// <summary>
    /// Factory to create display areas
    /// </summary>
    public class DisplayAreaViewModelFactory : IDisplayAreaViewModelFactory
    {
        private readonly ILogger mLogger;
        private readonly IDeviceScreenErrorHandler mErrorHandler;
        private readonly IUidScreenContentViewModel mDefaultContentView;
        private readonly IDisplayAreaCallback mCallback;
        private readonly IDeviceMessenger mMessenger;
        private readonly ISaveCancelServices mSaveCancelServices;
        /// <summary>
        /// Maps each supported menu to the method that builds its panel. It is filled once in
        /// Initialize and never changed afterwards, so lookups need no locking. A menu with no
        /// entry has no panel.
        /// </summary>
        private readonly Dictionary<DeviceMenu, Func<IRendererBootstrapper, INodeModelHandler, IRendererBehavior, IDisplayAreaViewModel>> mCreateFactory = new Dictionary<DeviceMenu, Func<IRendererBootstrapper, INodeModelHandler, IRendererBehavior, IDisplayAreaViewModel>>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        /// <param name="errorHandler">Error Handler object</param>
        /// <param name="defaultContentView">Default content view of display area</param>
        /// <param name="callback">Display area callback</param>
        public DisplayAreaViewModelFactory(ILogger logger, IDeviceScreenErrorHandler errorHandler,
            IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices)
        {
            // All six shared services are required. They are passed unchanged into every panel
            // this factory builds, so a null here would only surface later, inside a panel.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (defaultContentView == null)
            {
                throw new ArgumentNullException("defaultContentView");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            mLogger = logger;
            mErrorHandler = errorHandler;
            mDefaultContentView = defaultContentView;
            mCallback = callback;
            mMessenger = messenger;
            mSaveCancelServices = saveCancelServices;

            // Runs after every field is assigned. The registered creators read those fields when a
            // panel is built, and the shared services are handed to every panel.
            Initialize();
        }


        /// <summary>
        /// To get the  display area View for the node
        /// </summary>
        /// <param name="menu">Device Menu</param>
        /// <param name="rendererBootstrapper">bootstrapper object for the renderer</param>
        /// <param name="nodeModelHandler">Node Model Handler</param>
        /// <param name="rendererBehavior">Renderer Behavior for the devicescreens</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel GetNodeDisplayArea(DeviceMenu menu,
            IRendererBootstrapper rendererBootstrapper, INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior)
        {
            // Stays null when the menu has no factory entry. That null is what the caller
            // receives.
            IDisplayAreaViewModel displayAreaViewModel = null;

            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            if (rendererBehavior == null)
            {
                throw new ArgumentNullException("rendererBehavior");
            }

            // A menu not in the table (for example Compare) gives null instead of throwing.
            // Callers must handle a null panel. Side-by-side comparison goes through
            // GetCompareNodeDisplayArea.
            if (mCreateFactory.ContainsKey(menu))
            {
                displayAreaViewModel = CreateDisplayArea(menu,
                    rendererBootstrapper, nodeModelHandler, rendererBehavior);
            }

            return displayAreaViewModel;
        }

        /// <summary>
        /// Create the display area depend upon the menu
        /// </summary>
        /// <param name="menu">Device Menu</param>
        /// <param name="isResourceDevice">Flag to check whether its resource device</param>
        /// <param name="deviceProtocol">Device Protocol</param>
        /// <param name="nodeModelHandler">Node Model Handler</param>
        /// <param name="compareRendererBehavior">Compare Renderer Behavior</param>
        /// <param name="eventAggregator">EventAggregator object</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel GetCompareNodeDisplayArea(DeviceMenu menu, bool isResourceDevice,
            Protocol deviceProtocol, INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
        {
            // Checked here as well as in CreateCompareDisplayArea, so a null handler fails before
            // any panel work begins.
            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // The comparison panel is built directly and does not use the menu table, so the menu
            // argument has no effect on the result. compareRendererBehavior is checked inside
            // CreateCompareDisplayArea.
            return CreateCompareDisplayArea(isResourceDevice,
                deviceProtocol, nodeModelHandler, compareRendererBehavior, eventAggregator);
        }

        /// <summary>
        /// Create classic display area
        /// </summary>
        /// <param name="rendererBootstrapper">bootstrapper object for the renderer</param>
        /// <param name="nodeModelHandler">Node Model Handler object</param>
        /// <param name="rendererBehavior">Renderer behavior</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel CreateClassicDisplayArea(IRendererBootstrapper rendererBootstrapper
            , INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior)
        {
            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            if (rendererBehavior == null)
            {
                throw new ArgumentNullException("rendererBehavior");
            }

            // Every panel gets the same shared service instances, including the single default
            // content view. These instances are not per-panel copies made here.
            return new ClassicDisplayAreaViewModel(mLogger,
                mErrorHandler, mDefaultContentView, mCallback,
                mMessenger, mSaveCancelServices,
                nodeModelHandler, rendererBootstrapper, rendererBehavior);
        }

        /// <summary>
        /// Create display area
        /// </summary>
        /// <param name="menu">Device Menu</param>
        /// <param name="rendererBootstrapper">bootstrapper object for the renderer</param>
        /// <param name="nodeModelHandler">Node Model Handler object</param>
        /// <param name="rendererBehavior">Renderer behavior</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel CreateDisplayArea(DeviceMenu menu,
            IRendererBootstrapper rendererBootstrapper, INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior)
        {
            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // The indexer throws KeyNotFoundException for an unregistered menu. Called directly,
            // CreateDisplayArea has no fallback, unlike GetNodeDisplayArea, which checks the key
            // first. rendererBehavior is not checked here; the mapped creator checks it.
            return mCreateFactory[menu](rendererBootstrapper, nodeModelHandler, rendererBehavior);
        }

        /// <summary>
        /// Create compare display area
        /// </summary>
        /// <param name="isResourceDevice">Flag to check whether its resource device</param>
        /// <param name="deviceProtocol">Device Protocol</param>
        /// <param name="nodeModelHandler">Node Model Handler object</param>
        /// <param name="compareRendererBehavior">Compare renderer behavior</param>
        /// <param name="eventAggregator">EventAggregator object</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel CreateCompareDisplayArea(bool isResourceDevice,
            Protocol deviceProtocol, INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
        {
            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // Only the handler and the compare behavior are required. eventAggregator is passed on
            // without a check.
            if (compareRendererBehavior == null)
            {
                throw new ArgumentNullException("compareRendererBehavior");
            }

            // isResourceDevice and deviceProtocol go only to the comparison panel. The classic and
            // bulk edit panels do not receive them.
            return new CompareDisplayAreaViewModel(isResourceDevice, deviceProtocol, mLogger,
                mErrorHandler, mDefaultContentView, mCallback, mMessenger, mSaveCancelServices,
                nodeModelHandler, compareRendererBehavior, eventAggregator);
        }

        /// <summary>
        /// Create Bulk Edit Display area
        /// </summary>
        /// <param name="rendererBootstrapper">bootstrapper object for the renderer</param>
        /// <param name="nodeModelHandler">Node Model Handler object</param>
        /// <param name="rendererBehavior">Renderer behavior</param>
        /// <returns>Display Area View Model</returns>
        public IDisplayAreaViewModel CreateBulkEditDisplayArea(IRendererBootstrapper rendererBootstrapper
            , INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior)
        {
            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            if (rendererBehavior == null)
            {
                throw new ArgumentNullException("rendererBehavior");
            }

            // Built with the same argument order as the classic panel. Only the view model type
            // differs.
            return new BulkEditDisplayAreaViewModel(mLogger,
                mErrorHandler, mDefaultContentView, mCallback,
                mMessenger, mSaveCancelServices,
                nodeModelHandler, rendererBootstrapper, rendererBehavior);
        }

        /// <summary>
        /// To initialize the create factory for different device menu
        /// </summary>
        private void Initialize()
        {
            // Offline, Online, ModelTrial, Device and ResourceExplorer all share the classic
            // panel. Only BulkEdit gets its own. Dictionary.Add throws on a duplicate key, so each
            // menu may be registered only once.
            mCreateFactory.Add(DeviceMenu.Offline, CreateClassicDisplayArea);

            mCreateFactory.Add(DeviceMenu.Online, CreateClassicDisplayArea);

            mCreateFactory.Add(DeviceMenu.ModelTrial, CreateClassicDisplayArea);

            mCreateFactory.Add(DeviceMenu.Device, CreateClassicDisplayArea);

            mCreateFactory.Add(DeviceMenu.ResourceExplorer, CreateClassicDisplayArea);

            // The device's top-level menus the navigation builders make show their UIDs in the classic panel too.
            mCreateFactory.Add(DeviceMenu.ProcessVariables, CreateClassicDisplayArea);
            mCreateFactory.Add(DeviceMenu.Configure, CreateClassicDisplayArea);
            mCreateFactory.Add(DeviceMenu.ConfigureOffline, CreateClassicDisplayArea);
            mCreateFactory.Add(DeviceMenu.DeviceDiagnostics, CreateClassicDisplayArea);
            mCreateFactory.Add(DeviceMenu.Maintenance, CreateClassicDisplayArea);

            // Bulk editing of several devices needs its own panel type, but it takes the same
            // three inputs as the classic one. That is why it fits the shared delegate signature.
            mCreateFactory.Add(DeviceMenu.BulkEdit, CreateBulkEditDisplayArea);
            mCreateFactory.Add(DeviceMenu.ConfigureForBulkTransfer, CreateBulkEditDisplayArea);
        }
    }
}
