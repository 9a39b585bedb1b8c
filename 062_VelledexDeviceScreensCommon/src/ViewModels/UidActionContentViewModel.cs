using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using IActionViewModel = Velledex.DeviceUI.Actions.Interfaces.IActionViewModel;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;

namespace Velledex.DeviceScreens.Common.ViewModels
{
    /// <summary>
    /// This is the Uid action parameter view model. Any any same/similar code for all the parameter View Model should be added to this class
    /// </summary>
    public abstract class UidActionContentViewModel : DeviceScreenBaseViewModel, IUidActionContentViewModel, IActionHostServices
    {
        /// <summary>
        /// Represents Device Screen UserAction view model.
        /// </summary>
        private IActionViewModel deviceScreenActionViewModel;

        /// <summary>
        /// Represents the UID action label.
        /// </summary>
        private string label;

        /// <summary>
        /// Represents the renderer bootstrapper
        /// </summary>
        private readonly IRendererBootstrapper rendererBootstrapper;

        /// <summary>
        /// Represents the Device screen host services for ActionViewModel
        /// </summary>
        private readonly IHostServices deviceScreenHostServices;

        /// <summary>
        /// Represents the renderer behavior
        /// </summary>
        private readonly IRendererBehavior rendererBehavior;

        /// <summary>
        /// Represents the variable that holds the Uid action Parameters View Model factory
        /// </summary>
        private IParameterViewModelFactory parameterViewModelFactory;

        /// <summary>
        /// Represents the Uid actions 
        /// </summary>
        private IEnumerable<IActionBase> uidActions;

        /// <summary>
        /// Represents the Uid method title
        /// </summary>
        private string uidMethodTitle;

        /// <summary>
        /// Represents the Device Screen view model of the Uid method action
        /// </summary>
        private IContent viewModel;

        /// <summary>
        /// Represents the Uid Method window icon
        /// </summary>
        private ImageSource windowIcon;

        /// <summary>
        /// Represents the Blocking action state of the user action
        /// </summary>
        private bool isBlocking;

        /// <summary>
        /// Represents the Device Screen messenger
        /// </summary>
        private IDeviceMessenger messenger;

        /// <summary>
        /// Represents the variable for disposal pattern
        /// </summary>
        //// To detect redundant calls
        private bool disposed;


        /// <summary>
        /// Initializes a new instance of the <see cref="UidActionContentViewModel" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="rendererBootstrapper">The renderer bootstrapper.</param>
        /// <param name="messenger">The device messenger.</param>
        /// <param name="errorHandler">DeviceScreen error handler reference</param>
        /// <param name="isBlocking">The action blocking state of the user action</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rendererBehavior">The renderer behavior class reference</param>
        protected UidActionContentViewModel(string label, IRendererBootstrapper rendererBootstrapper, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, bool isBlocking, ILogger logger, IRendererBehavior rendererBehavior)
            : base(logger, errorHandler)
        {
            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            try
            {
                // Registers before any other field is set, so if a later step throws, this
                // instance stays registered with the messenger even though construction fails.
                messenger.Register(this);
                this.rendererBootstrapper = rendererBootstrapper;
                // The host services receive this instance twice, before Label, IsBlocking and
                // rendererBehavior are assigned, so anything they read from it during construction
                // sees default values.
                deviceScreenHostServices = new HostServices.ActionHostServices(logger, errorHandler, messenger, rendererBootstrapper, rendererBehavior, this, this);
                // Reads the bootstrapper through the property, which works only because the field
                // was assigned on the line above; swapping the two lines would cause a null
                // dereference.
                ParameterViewModelFactory = UidRendererBootstrapper.GetParameterViewModelFactory(deviceScreenHostServices);
                Label = label;
                UidActions = null;
                IsBlocking = isBlocking;
                // rendererBehavior is not null-checked and is stored last; the host services
                // created above were given the constructor argument directly.
                this.rendererBehavior = rendererBehavior;
            }
            catch (Exception exception)
            {
                // Any failure is reported through the error handler and then rethrown wrapped,
                // keeping the original exception as the inner exception.
                string message = string.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);
                ErrorHandler.HandleError(GetType().Name, GetType().Name, message, exception);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, exception);
            }
        }


        /// <summary>
        /// Gets the UID renderer bootstrapper.
        /// </summary>
        public IRendererBootstrapper UidRendererBootstrapper
        {
            // UidRendererBootstrapper and RendererBootstrapper return the same instance, as do
            // DeviceScreenUidHostServices and DeviceScreenHostServices below.
            get
            {
                return rendererBootstrapper;
            }
        }

        /// <summary>
        /// Gets the renderer bootstrapper.
        /// </summary>
        public IRendererBootstrapper RendererBootstrapper
        {
            get
            {
                return rendererBootstrapper;
            }
        }

        /// <summary>
        /// Gets the device screen UID host services.
        /// </summary>
        public IHostServices DeviceScreenUidHostServices
        {
            get
            {
                return deviceScreenHostServices;
            }
        }

        /// <summary>
        /// Gets the device screen host services.
        /// </summary>
        public IHostServices DeviceScreenHostServices
        {
            get
            {
                return deviceScreenHostServices;
            }
        }
        /// <summary>
        /// Gets the renderer behavior.
        /// </summary>
        public IRendererBehavior RendererBehavior
        {
            get
            {
                return rendererBehavior;
            }
        }

        /// <summary>
        /// Gets or sets the Device screen Uid user action view model.
        /// </summary>
        public IActionViewModel DeviceScreenActionViewModel
        {
            get
            {
                return deviceScreenActionViewModel;
            }

            set
            {
                deviceScreenActionViewModel = value;

                // The name comes from "set_DeviceScreenActionViewModel" with its prefix removed;
                // the other setters in this class raise no notification, so bindings to them do
                // not refresh.
                OnPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Gets or sets the user action label.
        /// </summary>
        /// <value>
        /// The user action label.
        /// </value>
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                label = value;
                OnPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Gets the Uid action parameters View Model factory
        /// </summary>
        public IParameterViewModelFactory ParameterViewModelFactory
        {
            get
            {
                return parameterViewModelFactory;
            }

            private set
            {
                parameterViewModelFactory = value;
            }
        }

        /// <summary>
        /// The Uid user action.
        /// </summary>
        public IEnumerable<IActionBase> UidActions
        {
            get
            {
                return uidActions;
            }

            protected set
            {
                uidActions = value;
            }
        }

        /// <summary>
        /// Gets or sets the Device screen Uid method window title
        /// </summary>
        public string MethodWindowTitle
        {
            get
            {
                return uidMethodTitle;
            }

            set
            {
                uidMethodTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the Device screen Uid method window content view model
        /// </summary>
        public IContent ViewModel
        {
            get
            {
                return viewModel;
            }

            set
            {
                viewModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the Uid method window icon
        /// </summary>
        public ImageSource WindowIcon
        {
            get
            {
                return windowIcon;
            }

            set
            {
                windowIcon = value;
            }
        }

        /// <summary>
        /// Gets the action blocking state of the user action
        /// </summary>
        public bool IsBlocking
        {
            get
            {
                return isBlocking;
            }

            protected set
            {
                isBlocking = value;
            }
        }

        /// <summary>
        /// Gets or sets Device Screen messenger
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get
            {
                return messenger;
            }

            set
            {
                messenger = value;
            }
        }

        /// <summary>
        /// Gets the member name.
        /// </summary>
        public MessengerName MemberName
        {
            get 
            { 
                // Fixed member identity used by the messenger for this view model, the same for
                // every derived class.
                return MessengerName.DeviceScreenUserActionViewModel; 
            }
        }

        /// <summary>
        /// Recieves messages through the Device screen messenger
        /// </summary>
        /// <param name="type">The type of the message</param>
        /// <param name="message">The message</param>
        public void Receive(MessageType type, object message)
        {
            // Messages delivered by the messenger are accepted and ignored.
            return;
        }

        /// <summary>
        /// Notifies the edit in progress.
        /// </summary>
        /// <param name="isEditInProgress">The is edit in progress.</param>
        public void NotifyEditInProgress(bool isEditInProgress)
        {
            return;
        }

        /// <summary>
        /// Fired when an error occurs in the renderer.
        /// </summary>
        /// <param name="errorNotification">The user javascript renderer error notification.</param>
        public void OnRendererError(IErrorNotification errorNotification)
        {
            try
            {
                // Any renderer error is reported with a fixed "Not Implemented" text; the
                // notification's content is not inspected.
                ErrorHandler.HandleError("DeviceScreenUidViewModel", MethodBase.GetCurrentMethod().Name, "Not Implemented");
            }
            catch (Exception e)
            {
                // Guards against the error handler itself throwing, so a renderer callback does
                // not propagate an exception back into the renderer.
                ErrorHandler.HandleError("DeviceScreenUidViewModel", "OnRendererError", DeviceScreenResource.ErrorOnHandlerErrorCallBack, e);
            }
        }

        /// <summary>
        /// Performs the object dispose operations.
        /// </summary>
        /// <param name="disposing"><c>True</c> are explicitly called, <c>false</c> otherwise.</param>
        /// <remarks>
        /// If disposing equals true, the method has been called directly or
        /// indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // Nothing is released when disposing is false, and the disposed flag remains unset
                // in that case.
                if (disposing)
                {
                    // Disposal is best effort: a failure is logged and swallowed so that the
                    // disposed flag and the base-class disposal still run in finally.
                    try
                    {
                        // Dispose action view model
                        IDisposable actionViewModel = (IDisposable)DeviceScreenActionViewModel;
                        // The cast throws InvalidCastException when the action view model does not
                        // implement IDisposable; that exception is caught below, and the remaining
                        // cleanup in the try is then skipped.
                        if (actionViewModel != null) 
                        {
                            actionViewModel.Dispose();
                        }

                        // Clearing these references raises a change notification only for
                        // DeviceScreenActionViewModel.
                        DeviceScreenActionViewModel = null;
                        UidActions = null;
                        ViewModel = null;

                        // Dispose managed resources
                        if (Messenger != null)
                        {
                            // Undoes the registration made in the constructor; Messenger has a
                            // public setter, so the instance unregistered here may not be the one
                            // that was registered.
                            Messenger.Unregister(this);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while disposing items. Exception: {1}.", GetType().Name, exception)));
                    }
                    finally
                    {
                        // The flag is set even after a failed cleanup, so a second Dispose call
                        // will not retry it.
                        this.disposed = true;

                        // Base class will set its own disposed flag 
                        base.Dispose(disposing);
                    }
                }
            }
        }
    }
}
