using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// View model for a string parameter whose value is checked against a mask built from the
    /// parameter's Size attribute.
    /// </summary>
    public class AsciiStringParameterViewModel : StringParameterViewModel
    {
        private IDisposable maskFormatSubscription;

        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsciiStringParameterViewModel"/> class.
        /// </summary>
        /// <param name="attributeFactory">The attribute MVVM factory.</param>
        /// <param name="hostActionNotificationService">Service used to notify when action becomes active or in-active </param>
        /// <param name="isMarkedForTransferParameterHostCallback">The "Is Marked For Transfer parameter host callback"</param>
        /// <param name="shouldShowVerticalParameters">Whether to hide vertical parameters or not.</param>
        /// <param name="uidItem">The UID item.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">events from the dynamiics need to be published to this container</param>
        /// <param name="isFromModifyCriticalParameterWindow">Value whether the call is from Modify Critical Parameter window or not</param>
        public AsciiStringParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uidItem, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uidItem, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // Replaces the balloon text so a rejected value shows the ASCII-specific error
            // message.
            PopupBalloonInfoData.BalloonMessage = ErrorMessages.InvalidParameterValueOnAscii;
        }

        protected override void SetMaskFormat()
        {
            try
            {
                // Any earlier subscription is released before the mask is rebuilt, so a repeated
                // call never leaves two subscriptions alive.
                if (maskFormatSubscription != null)
                {
                    maskFormatSubscription.Dispose();
                    maskFormatSubscription = null;
                }

                GenerateMaskFormat();
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so a mask that cannot be built leaves the
                // previous MaskFormat in place rather than stopping the view model.
                Logger.Log(new LogEntry(string.Format("An Exception occured while processing parameter DoSetMaskFormat. Label: {1} \nException: {0}.", exception, Label), TraceEventType.Error));
            }
        }

        protected override void GenerateMaskFormat()
        {
            // Without a Size attribute no mask is set and MaskFormat keeps its current value.
            if (Size != null)
            {
                // Accepts one to Size characters in the 0x00-0xFF range; for a Size of 8 the
                // pattern is [\x00-\xFF]{1,8}, so an empty value never matches.
                MaskFormat = "[\x00-\xFF]{1," + Size.Data + "}";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (maskFormatSubscription != null)
                    {
                        maskFormatSubscription.Dispose();
                        maskFormatSubscription = null;
                    }

                    // Unsubscribing runs on a pool thread and is not awaited, so it may still be
                    // running after base.Dispose returns.
                    _ = Task.Run(async () =>
                            {
                                await UnsubscribeAsync();
                            })
                        .ConfigureAwait(false);
                }

                // Set before base.Dispose so a repeated Dispose call does nothing.
                isDisposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
