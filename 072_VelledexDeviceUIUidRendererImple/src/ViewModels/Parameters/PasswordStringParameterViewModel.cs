/*
 * Builds the input mask for a password-style string parameter that accepts any printable ASCII
 * character from space through tilde, up to the length given by Size. SetMaskFormat calls
 * GenerateMaskFormat and logs any exception with the parameter's Label instead of rethrowing it.
 * Dispose is guarded to run once and starts unsubscription on an unawaited background task before
 * calling the base class.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Defines the <see cref="PasswordStringParameterViewModel" />
    /// </summary>
    public class PasswordStringParameterViewModel : StringParameterViewModel
    {
        private IDisposable _subscription;
        private bool disposed;

        #region Constructor

        public PasswordStringParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters,
             ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid,
                  shouldShowVerticalParameters, logger, eventAggregator,isFromModifyCriticalParameterWindow) { }
        #endregion

        #region protected Members
        protected override void SetMaskFormat()
        {
            try
            {
                // If this throws, the subscription release below is skipped and the error is only
                // logged.
                GenerateMaskFormat();

                if(_subscription != null)
                {
                    _subscription.Dispose();
                    _subscription = null;
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(new LogEntry(
                    $"An Exception occured while processing parameter DoSetMaskFormat. Label: {Label} \nException: {ex}.",
                    TraceEventType.Error));
            }
        }
        protected override void GenerateMaskFormat()
        {
            if ((Size != null))
            {
                // Doubled braces in the interpolated string produce literal braces. Size.Data 16
                // gives [ -~]{1,16}, while a null Size.Data gives [ -~]{1,}, which only requires
                // at least one character.
                MaskFormat = $"[ -~]{{1,{Size.Data?.ToString()}}}";
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Unsubscription runs only for explicit disposal, and the thread-pool task may finish
            // after this method has returned.
            if (disposing)
            {
                _ = Task.Run(async () =>
                {
                    _ = await this.UnsubscribeAsync();

                    if(_subscription != null)
                    {
                        _subscription.Dispose();
                        _subscription = null;
                    }
                }).ConfigureAwait(false);
            }

            // The object is marked disposed before the base call, so any later call stops at the
            // guard above.
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
