namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    using System.Collections.Generic;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceUI.Actions.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.CCS.Common.Async;

    /// <summary>
    /// View model for a discreet UID user action screen.
    /// </summary>
    public class DiscreetUidActionScreenContentViewModel : UidUserActionScreenContentViewModel
    {
        /// <summary>
        /// Initialize a new instance of the DiscreetUidActionScreenContentViewModel class.
        /// </summary>
        /// <param name="label">The label of the screen that should be displayed to the user.</param>
        /// <param name="actions">List of UID actions </param>
        /// <param name="rendererBootstrapper">The IRendererbootstrapper to use in bootstrapping the UidUserActionContentViewModel.</param>
        /// <param name="errorHandler">DeviceScreen error handler.</param>       
        /// <param name="logger">Logger.</param>
        /// <param name="messenger">Messenger used to communication between content viewmodels.</param>
        /// <param name="actionBootstrapper">Action bootstrapper used to bootstrap the ActionHostServices.</param>        
        /// <param name="rendererBehavior">Renderer Behavior.</param>
        /// <param name="asyncResult">Async result of the action execution.</param>
        /// <param name="isBlocking">Flag to indicate if device is disconnected, to limit user actions specific to that device</param>
        public DiscreetUidActionScreenContentViewModel(
            string label,
            IEnumerable<IActionBase> actions, 
            IRendererBootstrapper rendererBootstrapper, 
            IDeviceScreenErrorHandler errorHandler, 
            ILogger logger, 
            IDeviceMessenger messenger, 
            IActionBootstrapper actionBootstrapper,
            IRendererBehavior rendererBehavior,
            AsyncResult<Status> asyncResult,
            bool isBlocking
            ) : base(
                label, 
                actions, 
                rendererBootstrapper, 
                errorHandler, 
                logger,
                messenger, 
                actionBootstrapper,  
                rendererBehavior,
                asyncResult,
                isBlocking)
        {
        }
    }    
}
