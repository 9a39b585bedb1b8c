/*
 * Builds the content for the compare layout. The constructor checks its two required inputs and
 * stores the left node and renderer settings. It then queues work that runs CreateDeviceRenderer
 * followed by OnCreateDeviceRendererCompleted. CreateDeviceRenderer asks the compare node handler
 * for a compare renderer. On a separate task it then initializes that renderer, starts its
 * subscription and sends a LoadingComplete message to the client messenger. A failure at either
 * stage goes to the error handler as a popup with a return to the device screen, and sets the
 * status to RendererFailed.
 */
namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.Interfaces;
    using System;
    using System.Threading.Tasks;

    public class CompareUidScreenContentViewModel : UidScreenContentViewModel
    {
        /// <summary>
        /// The node shown on the left side of the comparison, never null after construction;
        /// GetNode returns it and CreateDeviceRenderer passes it to the handler.
        /// </summary>
        private readonly object leftNode;
        private readonly ICompareNodeModelHandler compareNodeHandler;
        private readonly Protocol deviceProtocol;
        private readonly string screenLabel;
        private readonly bool isResourceDevice;
        private readonly IEventAggregator eventAggregator;

        public CompareUidScreenContentViewModel(object leftNode, string label, bool isResourceDevice, Protocol deviceProtocol, IRendererBootstrapper bootstrapper
                                                , ICompareNodeModelHandler compareNodeHandler, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices
                                                , ICompareRendererBehavior compareRendererBehavior, bool isSubWindow, string subWindowLabel, IEventAggregator eventAggregator)
           : base(LayoutFormat.Compare, bootstrapper, logger, errorHandler, messenger, saveCancelServices, compareNodeHandler
                    , compareRendererBehavior, isSubWindow, subWindowLabel)
        {
            // Both checks run after the base constructor, so a null input throws only once the
            // base part has already been set up.
            if (leftNode == null)
            {
                throw new ArgumentNullException("leftNode");
            }

            if (compareNodeHandler == null)
            {
                throw new ArgumentNullException("compareNodeHandler");
            }

            this.leftNode = leftNode;
            this.compareNodeHandler = compareNodeHandler;
            this.screenLabel = label;
            this.isResourceDevice = isResourceDevice;
            this.deviceProtocol = deviceProtocol;
            this.eventAggregator = eventAggregator;

            //Run a background service to check the bootstrapping and child item status
            this.QueueWork(null, args => this.CreateDeviceRenderer(), args => this.OnCreateDeviceRendererCompleted());
        }

        public override object GetNode()
        {
            return leftNode;
        }

        protected override void CreateDeviceRenderer()
        {
            try
            {
                // The cast to ICompareRendererBehavior throws if RendererBehavior holds another
                // behavior type, and the outer catch then reports it.
                this.UidRendererViewModel = compareNodeHandler.CreateCompareUidRenderer(leftNode, this.DeviceScreenUidHostServices, this.deviceProtocol
                                                                                                                               , this.screenLabel, this.isResourceDevice, (ICompareRendererBehavior)RendererBehavior, eventAggregator);
                //Start the Initialization in background.
                Task.Run(async () =>
                {
                    // The steps run in order: initialize, then subscribe, then send
                    // LoadingComplete, so the client hears that loading is done only after both
                    // awaited calls have finished without error.
                    try
                    {
                        // The renderer must also implement ISubscribable; if it does not, the cast
                        // on the next call throws and the inner catch reports the error.
                        var compareUidRendererResult = await this.UidRendererViewModel.InitializeAsync();

                        // Initiate Subscription so that Left Window Live values will be Subscribed in History Compare
                        var uidRendererResult = await ((ISubscribable)this.UidRendererViewModel).InitiateSubscriptionAsync();
                        //Proceed to send message saying Content is Loaded
                        await this.Messenger.Send(MessengerName.ClientMessenger, MessageType.LoadingComplete, true);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the background task are handled here, since
                        // CreateDeviceRenderer has usually returned before they happen; this
                        // screen is passed along with the ReturnToDeviceScreen disposition.
                        ErrorHandler.HandleError(this.GetType().Name, "CreateDeviceRenderer", Common.LanguageResource.DeviceScreenResource.ErrorOnRefreshRenderer
                                                                        , ex, ErrorDisposition.ReturnToDeviceScreen, this, ErrorDisplayType.Popup);
                        this.UpdateDeviceStatus(DeviceScreenStatus.RendererFailed);
                    }
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Covers failures in the synchronous part, such as the factory call or the cast,
                // which happen before the initialization task is started.
                ErrorHandler.HandleError(this.GetType().Name, "CreateDeviceRenderer", Common.LanguageResource.DeviceScreenResource.ErrorOnRefreshRenderer
                                                                , e, ErrorDisposition.ReturnToDeviceScreen, this, ErrorDisplayType.Popup);
                this.UpdateDeviceStatus(DeviceScreenStatus.RendererFailed);
            }
        }
    }
}
