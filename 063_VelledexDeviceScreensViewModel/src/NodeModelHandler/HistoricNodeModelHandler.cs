namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    using System;
    using System.Threading.Tasks;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceModel.Core.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Bootstrapping;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    /// A class for dealing with the process of handling HistoricNode Models
    /// </summary>
    public class HistoricNodeModelHandler : NodeModelHandler, IHistoricNodeModelHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoricNodeModelHandler" /> class.
        /// </summary>
        /// <param name="nodeDetails">The node details.</param>
        /// <param name="nodeModelFactory">The node model factory.</param>
        /// <param name="modelContext">The model context.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="deviceScreenAccessServices">The device screen access services object</param>
        /// <param name="containerDefaultLabelProvider">The provider of default container labels.</param>
        /// <param name="deviceTypeInfoProvider">The device type information provider.</param>
        /// <param name="deviceModelAdministrator">The device model administrator.</param>
        /// <param name="eventAggregator">the event aggregator</param>
        public HistoricNodeModelHandler(INodeDetails nodeDetails, INodeModelFactory nodeModelFactory, IModelContext modelContext, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider, IDeviceTypeInfoProvider deviceTypeInfoProvider, IDeviceModelAdministrator deviceModelAdministrator, IEventAggregator eventAggregator) 
            : base(nodeDetails, nodeModelFactory, modelContext, logger, errorHandler, deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider, deviceModelAdministrator)
        {
            this.RendererBehavior = new RendererBehavior(false, false, false);
            this.RendererBootstrapper = new RendererBootstrapper(
                this.Logger, 
                this.ContainerDefaultLabelProvider, 
                this.DeviceTypeInfoProvider, 
                TickMarksCountOverrideService, 
                eventAggregator, 
                this.NodeDetails.DeviceProtocol,
                this.NodeDetails.NodeViewDataSource);
        }

        /// <summary>
        /// Initializes the data asynchronous.
        /// </summary>
        /// <returns>A Task of Status.</returns>
        public override async Task<Status> InitializeDataAsync()
        {
            Status result = null;

            try
            {
                if (!this.IsInitialized)
                {
                    lock (this.IsInitializedLockObject)
                    {
                        this.IsInitialized = true;
                    }

                    this.DeviceView = this.NodeModelFactory.CreateHistoricView(this.NodeDetails.NodeSystemId, this.ModelContext);
                }

                // Load Device Icon
                var byteArray = await this.DeviceModelAdministrator.GetDeviceIconAsync(this.DeviceView);
                this.DeviceIcon = byteArray;

                result = new Status(null, StatusType.Ok, true);
            }
            catch (Exception ex)
            {
                result = new Status(null, StatusType.Ok, false);
                var message = "[" + this.GetType().Name + "] Error Initializing Node Models: " + ex.Message;
                this.ErrorHandler.HandleError(
                    this.GetType().Name,
                    "BeginInitializeComponents",
                    message,
                    ex,
                    ErrorDisposition.Terminate,
                    null,
                    ErrorDisplayType.Popup);
            }

            return result;
        }
#if !GEN1

        /// <inheritdoc/>
        public async Task UpdateNodeDetailsAsync(INodeDetails nodeDetails)
        {
            if (nodeDetails == null)
            {
                throw new ArgumentNullException(nameof(nodeDetails));
            }

            lock (this.NodeDetailsLockObject)
            {
                if (this.NodeDetails.NodeSystemId != nodeDetails.NodeSystemId)
                {
                    this.NodeDetails = nodeDetails;
                    this.IsInitialized = false;
                }
                else
                {
                    this.NodeDetails = nodeDetails;
                    this.DeviceView = this.NodeModelFactory.CreateHistoricView(this.NodeDetails.NodeSystemId, this.ModelContext);
                }
            }

            if (!this.IsInitialized)
            {
                await this.InitializeDataAsync();
            }
        }

#endif
        /// <inheritdoc/>
        public override bool IsInEditState()
        {
            // Historic nodes cannot enter edit mode
            return false;
        }

        /// <inheritdoc/>
        public override bool IsUnLocked()
        {
            return this.LockState == DeviceLockState.HardwareLockOff;
        }
    }
}
