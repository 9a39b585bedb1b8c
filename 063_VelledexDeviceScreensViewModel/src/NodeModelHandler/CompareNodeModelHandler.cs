namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceModel.Core.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.Compare.Bootstrapping;
    using Velledex.DeviceUI.Compare.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Bootstrapping;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    /// Handles the two nodes of a compare screen: the node compared from (left) and the node compared to (right),
    /// each through a device node model handler of the compare screen type. Lock, edit and cancel go to both, save to
    /// the nodes being edited; the compare renderer is built from the left node's content and the right node's view.
    /// </summary>
    public class CompareNodeModelHandler : EditableNodeModelHandler, ICompareNodeModelHandler
    {
        private readonly INodeModelHandlerFactory nodeModelHandlerFactory;
        private readonly INodeDetails compareToNodeDetails;
        private IDeviceNodeModelHandler compareFromNodeModelHandler;
        private IDeviceNodeModelHandler compareToNodeModelHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareNodeModelHandler"/> class for nodes whose handlers
        /// are made when its data is initialized: the node itself and the first node of the list.
        /// </summary>
        public CompareNodeModelHandler(INodeDetails nodeDetails, List<INodeDetails> compareToNodeDetailsList, INodeModelHandlerFactory nodeModelHandlerFactory,
            INodeModelFactory nodeModelFactory, IModelContext modelContext, ILogger logger, IDeviceScreenErrorHandler errorHandler,
            IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider, IDeviceTypeInfoProvider deviceTypeInfoProvider,
            IDeviceModelAdministrator deviceModelAdministrator, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
            : base(nodeDetails, nodeModelFactory, modelContext, logger, errorHandler, deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider,
                  deviceModelAdministrator, deviceConnectionStatusServiceAdministrator)
        {
            this.nodeModelHandlerFactory = nodeModelHandlerFactory;
            this.compareToNodeDetails = compareToNodeDetailsList.First();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareNodeModelHandler"/> class for two handlers that exist.
        /// </summary>
        public CompareNodeModelHandler(IDeviceNodeModelHandler compareFromNodeModelHandler, IDeviceNodeModelHandler compareToNodeModelHandler, INodeModelHandlerFactory nodeModelHandlerFactory,
            INodeModelFactory nodeModelFactory, IModelContext modelContext, ILogger logger, IDeviceScreenErrorHandler errorHandler,
            IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider, IDeviceTypeInfoProvider deviceTypeInfoProvider,
            IDeviceModelAdministrator deviceModelAdministrator, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
            : base(compareFromNodeModelHandler.NodeDetails, nodeModelFactory, modelContext, logger, errorHandler, deviceScreenAccessServices, containerDefaultLabelProvider,
                  deviceTypeInfoProvider, deviceModelAdministrator, deviceConnectionStatusServiceAdministrator)
        {
            this.nodeModelHandlerFactory = nodeModelHandlerFactory;
            this.compareFromNodeModelHandler = compareFromNodeModelHandler;
            this.compareToNodeModelHandler = compareToNodeModelHandler;
            this.compareToNodeDetails = compareToNodeModelHandler.NodeDetails;
        }

        /// <inheritdoc />
        public INodeModelHandler CompareFromNodeModelHandler => this.compareFromNodeModelHandler;

        /// <inheritdoc />
        public INodeModelHandler CompareToNodeModelHandler => this.compareToNodeModelHandler;

        private IEnumerable<IEditableNodeModelHandler> EditableHandlers =>
            new INodeModelHandler[] { this.compareFromNodeModelHandler, this.compareToNodeModelHandler }.OfType<IEditableNodeModelHandler>();

        /// <summary>
        /// Makes the handlers not made yet and initializes both; the view, icon and renderer are the left node's.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            if (this.compareFromNodeModelHandler == null)
            {
                this.compareFromNodeModelHandler = (IDeviceNodeModelHandler)this.nodeModelHandlerFactory.CreateNodeModelHandler(this.NodeDetails, DeviceScreenType.Compare);
            }

            if (this.compareToNodeModelHandler == null)
            {
                this.compareToNodeModelHandler = (IDeviceNodeModelHandler)this.nodeModelHandlerFactory.CreateNodeModelHandler(this.compareToNodeDetails, DeviceScreenType.Compare);
            }

            Status fromStatus = await this.compareFromNodeModelHandler.InitializeDataAsync().ConfigureAwait(false);
            Status toStatus = await this.compareToNodeModelHandler.InitializeDataAsync().ConfigureAwait(false);
            lock (this.IsInitializedLockObject)
            {
                this.IsInitialized = true;
            }

            this.DeviceView = this.compareFromNodeModelHandler.DeviceView;
            this.DeviceIcon = this.compareFromNodeModelHandler.DeviceIcon;
            this.CreateBootstrapper();
            return Status.CombineStatuses(fromStatus, toStatus);
        }

        /// <summary>
        /// Gives both nodes the details of the nodes selected now (the first selection the left node, the second the right).
        /// </summary>
        public async Task UpdateNodesToCompareInformationAsync(List<ISelectedNodeInformation> nodesToCompareDetailsList)
        {
            await this.compareFromNodeModelHandler.UpdateNodeDetailsAsync(nodesToCompareDetailsList[0].DeviceNodeModelHandler.NodeDetails).ConfigureAwait(false);
            await this.compareToNodeModelHandler.UpdateNodeDetailsAsync(nodesToCompareDetailsList[1].DeviceNodeModelHandler.NodeDetails).ConfigureAwait(false);
            this.NodeDetails = this.compareFromNodeModelHandler.NodeDetails;
            this.DeviceView = this.compareFromNodeModelHandler.DeviceView;
        }

        /// <summary>
        /// Builds the compare renderer: the left node's content against the right node's view. The left side is writable where the left
        /// node's view is its edit view (the device locked for edit): a copy to the left is written there, as an edit on the device screen is,
        /// and the view's modified-variable list has the left node enter edit mode. The right side is read-only unless its node is being edited.
        /// </summary>
        public ICompareUidRenderer CreateCompareUidRenderer(object leftNode, IHostServices hostServices, Protocol deviceProtocol, string label, bool isResourceDevice,
            ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
        {
            IView leftView = this.compareFromNodeModelHandler.DeviceView;
            IUidContent leftContent = leftNode as IUidContent ?? (leftNode as IUidLayout<IUidLayoutContent>)?.GetContent().Data;
            var left = new UidCompareContentInfo(leftContent, !(leftView is IOnlineDeviceEditView || leftView is IOfflineDeviceEditView),
                this.compareFromNodeModelHandler.NodeDetails.NodeViewDataSource, compareRendererBehavior);
            var right = new ViewCompareContentInfo(label, isResourceDevice, deviceProtocol, this.compareToNodeModelHandler.DeviceView, !this.compareToNodeModelHandler.IsInEditState(),
                this.compareToNodeModelHandler.NodeDetails.NodeViewDataSource, compareRendererBehavior);
            var rendererBootstrapper = (RendererBootstrapper)this.RendererBootstrapper;
            return new CompareBootstrapper(this.Logger).Bootstrap(left, right, hostServices, rendererBootstrapper.GetMainItemViewModelFactory(hostServices),
                rendererBootstrapper.GetParameterViewModelFactory(hostServices), false, compareRendererBehavior, eventAggregator);
        }

        /// <inheritdoc />
        public override async Task<Status> EnterEditModeAsync()
        {
            Status status = Status.CreateSuccessStatus();
            foreach (var handler in this.EditableHandlers)
            {
                status = Status.CombineStatuses(status, await handler.EnterEditModeAsync().ConfigureAwait(false));
            }

            return status;
        }

        /// <inheritdoc />
        public override async Task<List<ExitEditModeResultWrapper>> SaveChangesAsync(string serviceReason)
        {
            var results = new List<ExitEditModeResultWrapper>();
            foreach (var handler in this.EditableHandlers.Where(handler => handler.IsInEditState()))
            {
                results.AddRange(await handler.SaveChangesAsync(serviceReason).ConfigureAwait(false));
            }

            this.ResetEditInProgressFlag();
            return results;
        }

        /// <inheritdoc />
        public override async Task<Status> CancelChangesAsync()
        {
            Status status = Status.CreateSuccessStatus();
            foreach (var handler in this.EditableHandlers)
            {
                status = Status.CombineStatuses(status, await handler.CancelChangesAsync().ConfigureAwait(false));
            }

            this.ResetEditInProgressFlag();
            return status;
        }

        /// <inheritdoc />
        public override async Task<Status> ExitLockAsync()
        {
            Status status = Status.CreateSuccessStatus();
            foreach (var handler in this.EditableHandlers)
            {
                status = Status.CombineStatuses(status, await handler.ExitLockAsync().ConfigureAwait(false));
            }

            return status;
        }

        /// <inheritdoc />
        public override bool AnyModifiedCriticalOrLoopWarning()
        {
            return this.EditableHandlers.Any(handler => handler.AnyModifiedCriticalOrLoopWarning());
        }

        /// <inheritdoc />
        public override async Task<List<string>> GetPreCommitActions()
        {
            var actions = new List<string>();
            foreach (var handler in this.EditableHandlers)
            {
                actions.AddRange(await handler.GetPreCommitActions().ConfigureAwait(false));
            }

            return actions;
        }

        /// <inheritdoc />
        public override async Task<List<string>> GetPostCommitActions()
        {
            var actions = new List<string>();
            foreach (var handler in this.EditableHandlers)
            {
                actions.AddRange(await handler.GetPostCommitActions().ConfigureAwait(false));
            }

            return actions;
        }

        /// <inheritdoc />
        public override bool IsInEditState()
        {
            return this.EditInProgress || this.EditableHandlers.Any(handler => handler.IsInEditState());
        }

        /// <inheritdoc />
        public override bool IsUnLocked()
        {
            return this.EditableHandlers.All(handler => handler.IsUnLocked());
        }

        /// <summary>
        /// The renderer of the compare screen is the left node's.
        /// </summary>
        protected override void CreateBootstrapper()
        {
            this.RendererBehavior = this.compareFromNodeModelHandler.RendererBehavior;
            this.RendererBootstrapper = this.compareFromNodeModelHandler.RendererBootstrapper;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.compareFromNodeModelHandler?.Dispose();
                this.compareToNodeModelHandler?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
