using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Represents the Unsolicited UID action content view model.
    /// </summary>
    public class UnsolicitedUidActionScreenContentContentViewModel : DiscreetUidActionScreenContentViewModel
    {
        #region [ Private Members ]
        /// <summary>
        /// Specifies the details about the action.
        /// </summary>
        private readonly ActionId actionId;
        #endregion

        #region [ Public Properties ]
        /// <summary>
        /// Gets the ActionId associated with the action.
        /// </summary>
        public ActionId ActionId
        {
            get
            {
                return this.actionId;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsolicitedUidActionScreenContentContentViewModel"/> class.
        /// </summary>
        /// <param name="actionId">
        /// Specifies the ActionId of the action.
        /// </param>
        /// <param name="label">
        /// Specifies the label of the action.
        /// </param>
        /// <param name="actions">
        /// List of actions those needs to be executed.
        /// </param>
        /// <param name="rendererBootstrapper">
        /// Instance of renderer bootstrapper to use for the renderer creation.
        /// </param>
        /// <param name="errorHandler">
        /// The current error handler.
        /// </param>
        /// <param name="logger">
        /// The logger interface.
        /// </param>
        /// <param name="messenger">
        /// The current Messenger.
        /// </param>
        /// <param name="saveCancelServices">
        ///  Interface which provides save cancel related functionality.
        /// </param>
        /// <param name="actionBoostrapper">
        /// Instance of <see cref="IActionBootstrapper"/>.
        /// </param>
        /// <param name="rendererBehavior">
        /// Specifies the renderer behavior
        /// </param>
        /// <param name="asyncResult">
        /// Instance of <see cref="AsyncResult{T}"/>.
        /// </param>
        public UnsolicitedUidActionScreenContentContentViewModel(ActionId actionId, string label, IEnumerable<IActionBase> actions, IRendererBootstrapper rendererBootstrapper,
            IDeviceScreenErrorHandler errorHandler, ILogger logger, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, IActionBootstrapper actionBoostrapper, IRendererBehavior rendererBehavior, AsyncResult<Status> asyncResult)
            : base(label, actions, rendererBootstrapper, errorHandler, logger, messenger, actionBoostrapper, rendererBehavior, asyncResult, false)
        {
            // The base constructor runs before this check, so the base has already been set up
            // with the label, actions and async result when a null ActionId throws.
            if (actionId == null)
            {
                throw new ArgumentNullException("actionId");
            }

            // The ActionId is stored only after the check and then exposed read-only, so for a
            // constructed instance it is never null.
            this.actionId = actionId;
        }
    }
}
