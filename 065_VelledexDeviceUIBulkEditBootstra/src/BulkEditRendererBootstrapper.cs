/*
 * Builds top-level renderer view models for bulk edit and write-as-one screens on top of the
 * RendererBootstrapper base. Layout rule factories are picked by layout format from a bulk-edit
 * provider created in the constructor. Each Bootstrap variant checks its arguments, calls
 * InitializeComponents with the host services, gets a layout rule factory, then stores the new
 * view model in the inherited TopLevelViewModel and returns it, so a later call replaces the
 * previous one. GetParameterViewModelFactory builds a factory from a registry and returns null
 * instead of throwing when that fails.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.BulkEdit.Bootstrapping
{
    public class BulkEditRendererBootstrapper : RendererBootstrapper
    {
        #region || Data Members ||

        /// <summary>
        /// Created once per instance and shared by every Bootstrap call. It is the only source of
        /// layout rule factories in this class.
        /// </summary>
        private ILayoutRuleFactoryProvider m_LayoutRuleFactoryProvider;

        #endregion

        #region || Constructor||

        /// <summary>
        /// All arguments go straight to the base. The defaults make the renderer read-only with
        /// write-as-one popups allowed unless the caller says otherwise.
        /// </summary>
        public BulkEditRendererBootstrapper(ILogger logger, IContainerDefaultLabelProvider containerDefaultLabelProvider,
            IDeviceTypeInfoProvider deviceTypeInfoProvider, ITickMarksCountOverrideService tickMarksCountOverrideService,
            IEventAggregator eventAggregator, Protocol deviceProtocol, ViewDataSource view = ViewDataSource.None,
            bool isReadOnly = true, bool isWriteAsOnePopupAllowed = true)
            : base(logger, containerDefaultLabelProvider, deviceTypeInfoProvider, tickMarksCountOverrideService, eventAggregator, deviceProtocol, view, isReadOnly, isWriteAsOnePopupAllowed)
        {
            m_LayoutRuleFactoryProvider = new BulkEditLayoutRuleFactoryProvider();
        }

        #endregion

        #region  ||IUidRendererBootstrapper members||

        public override IUidRenderer Bootstrap(IUidBase uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices,
            IRendererBehavior rendererBehavior)
        {
            ILayoutRuleFactory layoutRuleFactory = null;

            // A null uid or logger throws ArgumentException, while a null hostServices throws
            // ArgumentNullException. The same checks repeat in each overload below.
            if (uid == null)
            {
                throw new ArgumentException("uid");
            }

            if (logger == null)
            {
                throw new ArgumentException("logger");
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException(nameof(hostServices));
            }

            // Called with hostServices before the layout rule factory is fetched and before
            // LayoutManagerFactory and EventAggregator are handed to the view model.
            InitializeComponents(hostServices);
            layoutRuleFactory = m_LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            // rendererBehavior is not checked and is passed on as given, possibly null.
            TopLevelViewModel = new BulkEditLayoutTopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory, rendererBehavior, IsReadOnly, View, IsWriteAsOnePopupAllowed, EventAggregator);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Same steps as the IUidBase overload but for an IUid. Both build a
        /// BulkEditLayoutTopLevelMenuViewModel.
        /// </summary>
        public override IUidRenderer Bootstrap(IUid uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices,
            IRendererBehavior rendererBehavior)
        {
            ILayoutRuleFactory layoutRuleFactory = null;

            if (uid == null)
            {
                throw new ArgumentException("uid");
            }

            if (logger == null)
            {
                throw new ArgumentException("logger");
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException(nameof(hostServices));
            }

            InitializeComponents(hostServices);
            layoutRuleFactory = m_LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new BulkEditLayoutTopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
                rendererBehavior, IsReadOnly, View, IsWriteAsOnePopupAllowed, EventAggregator);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Unlike the other overloads, this one takes its read-only flag from the caller rather
        /// than from the instance setting.
        /// </summary>
        public override IUidRenderer Bootstrap(IUidEditDisplay uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices,
            IRendererBehavior rendererBehavior, bool isReadonly)
        {
            ILayoutRuleFactory layoutRuleFactory = null;

            if (uid == null)
            {
                throw new ArgumentException("uid");
            }

            if (logger == null)
            {
                throw new ArgumentException("logger");
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException(nameof(hostServices));
            }

            InitializeComponents(hostServices);
            layoutRuleFactory = m_LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            // The explicit cast to IUidBase means an IUidEditDisplay that does not also implement
            // IUidBase throws InvalidCastException here. The isReadonly argument replaces
            // IsReadOnly for this view model only.
            TopLevelViewModel = new BulkEditLayoutTopLevelMenuViewModel((IUidBase)uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory, rendererBehavior, 
                isReadonly, View, IsWriteAsOnePopupAllowed, EventAggregator);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Builds a WriteAsOneTopLevelMenuViewModel instead of the bulk edit menu, and also
        /// requires a change notification callback.
        /// </summary>
        public override IUidRenderer BootstrapWriteAsOne(IParameterBase uid, LayoutFormat layoutFormat, ILogger logger,
            IHostServices hostServices, IRendererBehavior rendererBehavior, IParameterValueChangeNotificationCallback parameterValueChangeNotificationCallback)
        {
            ILayoutRuleFactory layoutRuleFactory = null;

            if (uid == null)
            {
                throw new ArgumentException("uid");
            }
            if (logger == null)
            {
                throw new ArgumentException("logger");
            }
            if (hostServices == null)
            {
                throw new ArgumentNullException("hostServices");
            }

            // The callback is handed to the write-as-one view model. rendererBehavior is still
            // left unchecked.
            if (parameterValueChangeNotificationCallback == null)
            {
                throw new ArgumentNullException("parameterValueChangeNotificationCallback");
            }

            InitializeComponents(hostServices);
            layoutRuleFactory = m_LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new WriteAsOneTopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
              IsReadOnly, View, IsWriteAsOnePopupAllowed, parameterValueChangeNotificationCallback, rendererBehavior, EventAggregator);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Any exception from building the registry or the factory is caught here, so this method
        /// does not throw.
        /// </summary>
        public override IParameterViewModelFactory GetParameterViewModelFactory(IHostServices hostServices)
        {
            // Stays null if either step in the try block throws.
            IParameterViewModelFactory parameterViewModelFactory = null;
            try
            {
                ParameterItemViewModelFactoryRegistry parameterItemViewModelFactoryRegistry = BootstrapParameterItemViewModelFactoryRegistry(hostServices);
                // Better to avoid throwing arguments in here. Any usages where arguments are null will throw resulting in failure in creation of viewmodel factory
                parameterViewModelFactory = new ParameterViewModelFactory(Logger, parameterItemViewModelFactoryRegistry);
            }
            catch (Exception exception)
            {
                // The exception is logged as an error only when Logger is set. It is never
                // rethrown, and the type name in the message identifies this bootstrapper.
                if (Logger != null && Logger is ILogger)
                {
                    Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry(string.Format("[{0}] An exception occurred while creating IParameterViewModelFactory. \nException: {1}.", GetType().Name, exception), System.Diagnostics.TraceEventType.Error));
                }
            }
            // Null means creation failed, so callers have to check the result before using it.
            return parameterViewModelFactory;
        }

        #endregion
    }
}
