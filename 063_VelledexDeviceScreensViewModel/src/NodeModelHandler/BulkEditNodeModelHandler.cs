using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.BulkEdit.Bootstrapping;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;

namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    /// <summary>
    /// The class that handles a BULKEDIT node.
    /// </summary>
    public class BulkEditNodeModelHandler : DeviceNodeModelHandler, IBulkEditNodeModelHandler
    {
        /// <summary>
        /// Gets a factory to create a bulk edit renderer for bulk edit.
        /// </summary>
        public IBulkEditBootstrapper BulkEditBootstrapper { get; private set; }
        /// <summary>
        /// This is kept in its own field because the renderer bootstrapper needs the aggregator,
        /// and it is used in addition to the copy passed to the base class.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The constructor for a BULKEDIT node
        /// </summary>
        /// <param name="nodeDetails">The node details for the BULKEDIT node.</param>
        /// <param name="nodeModelFactory">The node model factory.</param>
        /// <param name="modelContext">The CCS model context.</param>
        /// <param name="logger">An instance of the logger.</param>
        /// <param name="errorHandler">An instance of the error handler.</param>
        /// <param name="deviceScreenAccessServices">An instance of the device screen access services.</param>
        /// <param name="containerDefaultLabelProvider">An instance of the container default label provider service</param>
        /// <param name="deviceTypeInfoProvider">An interface which gives device type related information like if device media is wired or wireless and etc.</param>
        /// <param name="deviceModelAdministrator">An instance of the device model administrator.</param>
        /// <param name="deviceConnectionStatusServiceAdministrator">An instance of the administrator for the connect status provider.</param>
        /// <param name="eventAggregator">An instance of the event aggregator.</param>
        public BulkEditNodeModelHandler(INodeDetails nodeDetails, 
                                        INodeModelFactory nodeModelFactory, 
                                        IModelContext modelContext,
                                        ILogger logger,
                                        IDeviceScreenErrorHandler errorHandler,
                                        IDeviceScreenAccessServices deviceScreenAccessServices,
                                        IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                        IDeviceTypeInfoProvider deviceTypeInfoProvider,
                                        IDeviceModelAdministrator deviceModelAdministrator,
                                        IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator, 
                                        IEventAggregator eventAggregator)
                                        : base(nodeDetails, 
                                        nodeModelFactory, 
                                        modelContext, 
                                        logger, 
                                        errorHandler, 
                                        deviceScreenAccessServices, 
                                        containerDefaultLabelProvider, 
                                        deviceTypeInfoProvider, 
                                        deviceModelAdministrator, 
                                        deviceConnectionStatusServiceAdministrator,
                                        eventAggregator)
        {
           // The aggregator is stored as given, without a null check; a null value only surfaces
           // when the renderer bootstrapper uses it.
           _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// A method that creates a bootstrapper for BulkEdit.
        /// </summary>
        protected override void CreateBootstrapper()
        {
            // Exceptions are not rethrown. After a failure, the renderer and bulk-edit
            // bootstrappers can keep their earlier values, or stay null on first use.
            try
            {
                // Reading the node details and building both bootstrappers under
                // NodeDetailsLockObject keeps the view data source, the protocol and the renderers
                // consistent if the node details change on another thread.
                lock (NodeDetailsLockObject)
                {
                    // The cast assumes the node details also implement INodeSpecifier; otherwise
                    // an InvalidCastException is thrown and is passed to the error handler below.
                    var viewDataSource = ((INodeSpecifier)NodeDetails).NodeViewDataSource;
                    var protocol = NodeDetails.DeviceProtocol;

                    // The behavior is set before the renderer bootstrapper is created, so both are
                    // replaced together for this node.
                    RendererBehavior = new BulkEditRendererBehavior();
                    // Write access is denied only when the lock state is exactly Enabled; every
                    // other lock state leaves the renderer writable.
                    bool isUserWriteAccessEnabled = !(LockState == DeviceLockState.Enabled);
                    RendererBootstrapper = new BulkEditRendererBootstrapper(Logger,
                                                                            ContainerDefaultLabelProvider,
                                                                            DeviceTypeInfoProvider,
                                                                            TickMarksCountOverrideService,
                                                                            _eventAggregator,
                                                                            protocol,
                                                                            viewDataSource,
                                                                            isUserWriteAccessEnabled);
                    // BulkEditBootstrapper is only assigned here, so
                    // CreateOtherParametersBulkEditUidRenderer and
                    // CreateForTransferBulkEditUidRenderer throw a NullReferenceException if they
                    // run before this method has completed or after it failed.
                    BulkEditBootstrapper = new BulkEditBootstrapper(Logger);
                }
            }
            catch (Exception e)
            {
                // The method name is passed as a literal, so it must be changed by hand if this
                // method is renamed.
                var exceptionMsg = string.Format(DeviceScreenResource.ErrorOnMethod, "CreateBootstrapper");
                // The concrete type name is reported, so a subclass shows up under its own name.
                ErrorHandler.HandleError(GetType().Name, "CreateBootstrapper", exceptionMsg, e);
            }
        }

        /// <summary>
        /// A method that creates an TransferTo and recipe bulk edit uid renderer.
        /// </summary>
        /// <param name="bulkEditParameterViewModelFactory">A factory to create bulk edit parameter view model individually</param>
        /// <param name="bulkEditParameterViewModelListProvider">A provider to provider bulk edit parameter view model list which implements IReadOnlyObservableCollection</param>
        /// <param name="hostServices">A service which gives service to parameter create and read process.</param>
        /// <param name="bulkEditHostCallback">An interface which interacts with host.</param>
        /// <returns>A TransferTo and recipe Bulk edit uidRenderer</returns>
        public IBulkEditUidRenderer CreateOtherParametersBulkEditUidRenderer(IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory, IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider, IHostServices hostServices, IBulkEditHostCallback bulkEditHostCallback)
        {
            // All four arguments are required, although hostServices is never passed on to the
            // bootstrapper. It is still checked so that both factory methods reject the same
            // inputs.
            if (bulkEditParameterViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(bulkEditParameterViewModelFactory));
            }

            if (bulkEditParameterViewModelListProvider == null)
            {
                throw new ArgumentNullException(nameof(bulkEditParameterViewModelListProvider));
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException(nameof(hostServices));
            }

            if (bulkEditHostCallback == null)
            {
                throw new ArgumentNullException(nameof(bulkEditHostCallback));
            }

            // BulkEditType.Other selects the renderer for the TransferTo and recipe parameter
            // sets.
            return BulkEditBootstrapper.Bootstrap(BulkEditType.Other, bulkEditParameterViewModelFactory, bulkEditParameterViewModelListProvider, bulkEditHostCallback);
        }

        /// <summary>
        /// A method that creates an CompareWith and compare for field settings bulk edit Renderer.
        /// </summary>
        /// <param name="bulkEditParameterViewModelFactory">A factory to create bulk edit parameter view model individually.</param>
        /// <param name="bulkEditParameterViewModelListProvider">A provider to provider bulk edit parameter view model list which implements IReadOnlyObservableCollection</param>
        /// <param name="hostServices">A service which gives service to parameter create and read process.</param>
        /// <param name="bulkEditHostCallback">An interface which interacts with host.</param>
        /// <returns>IBulkEditUidRenderer</returns>
        public IBulkEditUidRenderer CreateForTransferBulkEditUidRenderer(IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory, IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider, IHostServices hostServices, IBulkEditHostCallback bulkEditHostCallback)
        {
            // These checks match the other factory method one for one, so a caller gets the same
            // ArgumentNullException whichever renderer it asks for.
            if (bulkEditParameterViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(bulkEditParameterViewModelFactory));
            }

            if (bulkEditParameterViewModelListProvider == null)
            {
                throw new ArgumentNullException(nameof(bulkEditParameterViewModelListProvider));
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException(nameof(hostServices));
            }

            if (bulkEditHostCallback == null)
            {
                throw new ArgumentNullException(nameof(bulkEditHostCallback));
            }

            // BulkEditType.ForTransfer selects the renderer for CompareWith and compare for field
            // settings; it is the only difference from CreateOtherParametersBulkEditUidRenderer.
            return BulkEditBootstrapper.Bootstrap(BulkEditType.ForTransfer, bulkEditParameterViewModelFactory, bulkEditParameterViewModelListProvider, bulkEditHostCallback);
        }
    }
}
