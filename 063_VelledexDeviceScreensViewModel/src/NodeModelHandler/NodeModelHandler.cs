namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    using System;
    using System.Threading.Tasks;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;

    using Velledex.DeviceModel.Core.Interfaces;

    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;

    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Base class for NodeModelHandler.
    /// Note: 
    /// 1, Implementations should lock the property IsInitialized before accessing it
    /// </summary>
    public abstract class NodeModelHandler : DeviceScreenBaseViewModel, INodeModelHandler, IItemViewModelDataInitialization
    {
        #region --- Fields

        /// <summary>
        /// Indicates whether the handler has been initialized
        /// </summary>
        protected bool IsInitialized;

        /// <summary>
        /// The Node Model Factory
        /// </summary>
        protected readonly INodeModelFactory NodeModelFactory;

        /// <summary>
        /// Model Context
        /// </summary>
        protected readonly IModelContext ModelContext;

        /// <summary>
        /// Device screen access services
        /// </summary>
        protected readonly IDeviceScreenAccessServices DeviceScreenAccessServices;

        /// <summary>
        /// Container default label provider
        /// </summary>
        protected readonly IContainerDefaultLabelProvider ContainerDefaultLabelProvider;

        /// <summary>
        /// Device type info provider
        /// </summary>
        protected readonly IDeviceTypeInfoProvider DeviceTypeInfoProvider;

        /// <summary>
        /// Device model administrator
        /// </summary>
        protected readonly IDeviceModelAdministrator DeviceModelAdministrator;

        /// <summary>
        /// Tick marks count override service
        /// </summary>
        protected ITickMarksCountOverrideService TickMarksCountOverrideService;

        /// <summary>
        /// Lock state of the device
        /// </summary>
        protected DeviceLockState LockState;

        /// <summary>
        /// Edit mode state of the device
        /// </summary>
        protected EditModeState EditModeState;

        /// <summary>
        /// Access control
        /// </summary>
        protected IAccessControl AccessControl;

        /// <summary>
        /// Backing field of <see cref="EditInProgress"/>
        /// </summary>
        protected bool _editInProgress;

        /// <summary>
        /// Set once by Dispose so that a second call returns early and the base class is disposed
        /// only once.
        /// </summary>
        private bool isDisposed;

        #endregion

        #region --- Constructor

        /// <summary>
        /// Lock object used by EditInProgress property
        /// </summary>
        protected readonly object EditInProgressLockObject = new object();

        /// <summary>
        /// Lock object used by IsInitialized property
        /// </summary>
        protected readonly object IsInitializedLockObject = new object();

        /// <summary>
        /// Lock object used by NodeDetails property
        /// </summary>
        protected readonly object NodeDetailsLockObject = new object();

        /// <summary>
        /// Creates an instance of NodeModelHandler.
        /// </summary>
        /// <param name="nodeDetails">All the details about a Node</param>
        /// <param name="nodeModelFactory">The Node Model Factory</param>
        /// <param name="modelContext">Model Context</param>
        /// <param name="logger">Logger</param>
        /// <param name="errorHandler">Error Handler</param>
        /// <param name="deviceScreenAccessServices">Instance of <see cref="IDeviceScreenAccessServices"/></param>
        /// <param name="containerDefaultLabelProvider">Instance of <see cref="IContainerDefaultLabelProvider"/></param>
		/// <param name="deviceTypeInfoProvider">Instance of <see cref="IDeviceTypeInfoProvider"/></param>
		/// <param name="deviceModelAdministrator">Instance of <see cref="IDeviceModelAdministrator"/></param>
        protected NodeModelHandler(
            INodeDetails nodeDetails,
            INodeModelFactory nodeModelFactory,
            IModelContext modelContext,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceScreenAccessServices deviceScreenAccessServices,
            IContainerDefaultLabelProvider containerDefaultLabelProvider,
			IDeviceTypeInfoProvider deviceTypeInfoProvider,
			IDeviceModelAdministrator deviceModelAdministrator)
            : base(logger, errorHandler)
        {
            // The constructor fails fast on null dependencies so that later members never have to
            // check them. The device type info provider is the one dependency with no check, and
            // it is passed straight to the tick marks service.
            if (nodeDetails == null)
            {
                throw new ArgumentNullException("nodeDetails");
            }

            if (nodeModelFactory == null)
            {
                throw new ArgumentNullException("nodeModelFactory");
            }

            if (modelContext == null)
            {
                throw new ArgumentNullException("modelContext");
            }

            if (deviceScreenAccessServices == null)
            {
                throw new ArgumentNullException("deviceScreenAccessServices");
            }

            if (containerDefaultLabelProvider == null)
            {
                throw new ArgumentNullException("containerDefaultLabelProvider");
            }
			
			if (deviceModelAdministrator == null)
			{
				throw new ArgumentNullException("deviceModelAdministrator");
			}

            // NodeDetails is assigned here without taking NodeDetailsLockObject. No other thread
            // can see the instance before the constructor returns.
            NodeDetails = nodeDetails;
            NodeModelFactory = nodeModelFactory;
            ModelContext = modelContext;
            DeviceScreenAccessServices = deviceScreenAccessServices;
            ContainerDefaultLabelProvider = containerDefaultLabelProvider;
            DeviceTypeInfoProvider = deviceTypeInfoProvider;
			DeviceModelAdministrator = deviceModelAdministrator;
			// The tick marks service is created here instead of being injected, so derived classes
			// get the gauge chart behaviour unless they replace the field.
			TickMarksCountOverrideService = new GaugeChartTickMarksCountOverrideService(DeviceTypeInfoProvider);
			// A new handler starts in an undefined lock state and with no edit mode. Derived
			// classes must load the real state before IsUnLocked or IsInEditState can report
			// anything meaningful.
			LockState = DeviceLockState.Unknown;
			EditModeState = EditModeState.None;
        }
        #endregion

        #region --- Public Properties

        /// <summary>
        /// Gets the device view that corresponds to select language/culture combination
        /// </summary>
        public IView DeviceView { get; protected set; }

        /// <summary>
        /// Gets the representation of the Device Node as specified in the CCS information model
        /// </summary>
        public INodeDetails NodeDetails { get; protected set; }

        /// <summary>
        /// Gets the icon representation of the device.
        /// </summary>
        public byte[] DeviceIcon { get; protected set; }

		/// <summary>
		/// Gets or sets a value indicating whether [edit state].
		/// </summary>
		/// <value>
		/// <c>true</c> if [edit state]; otherwise, <c>false</c>.
		/// </value>
		public bool EditInProgress
		{
			// The getter takes no lock. A reader may see a stale value unless the caller holds
			// EditInProgressLockObject.
			get
			{
				return _editInProgress;
			}

			// The setter raises PropertyChanged on every assignment, even when the value does not
			// change. Bindings are notified each time the flag is reset.
			protected set
			{
				_editInProgress = value;
				OnPropertyChanged("EditInProgress");
			}
		}

        /// <summary>
        /// Gets the renderer bootstrapper.
        /// </summary>
        public IRendererBootstrapper RendererBootstrapper { get; protected set; }

        /// <summary>
        /// Gets or sets the renderer behavior.
        /// </summary>
        public IRendererBehavior RendererBehavior { get; set; }

        #endregion

        #region --- Public Methods

        /// <summary>
        ///  Gets the Data/Menu/Uids associated with the given language/culture and available in the device
        /// </summary>
        /// <returns>Returns status of the operation</returns>
        public abstract Task<Status> InitializeDataAsync();


		/// <summary>
		/// Check whether device is Unlocked 
		/// </summary>
		/// <returns>bool</returns>
		public abstract bool IsUnLocked();

		/// <summary>
		/// Reports whether the device is currently in an edit state. Implementations are expected
		/// to answer from EditModeState.
		/// </summary>
		public abstract bool IsInEditState();

        #endregion

        #region --- Protected Methods


        /// <summary>
        /// Resets the <see cref="EditInProgress"/> property in a thread safe manner
        /// </summary>
        protected void ResetEditInProgressFlag()
        {
            // The lock serializes the reset with other writers that use the same lock object. The
            // change notification is raised while the lock is held, so handlers must not wait on
            // another thread that needs this lock.
            lock (EditInProgressLockObject)
            {
                EditInProgress = false;
            }
        }

        /// <summary>
        /// Performs actions associated with disposing the instance of this class
        /// </summary>
        /// <param name="disposing">True if the owner wants to dispose the instance, false if a finalizer is trying to dispose the instance</param>
        protected override void Dispose(bool disposing)
        {
            // Guards against repeated Dispose calls, which the dispose pattern allows. The flag is
            // not thread safe, so two concurrent calls could both pass this check.
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
