/*
 * Builds the input mask for a string parameter that allows only uppercase letters, digits, space
 * and a fixed set of punctuation, capped at the length held in Size. SetMaskFormat wraps
 * GenerateMaskFormat, so a failure is logged against the parameter's BrowsePath instead of being
 * thrown, and then releases any held subscription. Dispose runs once and starts unsubscription on
 * a background task before handing off to the base class.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Defines the <see cref="PackedAsciiStringParameterViewModel" />
    /// </summary>
    public class PackedAsciiStringParameterViewModel : StringParameterViewModel
    {
        private IDisposable _subscription;
        /// <summary>
        /// Set on the first Dispose call, so later calls return at once.
        /// </summary>
        private bool disposed;

        #region Constructor

        public PackedAsciiStringParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService,
         IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger,
         IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
         : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters,
               logger, eventAggregator, isFromModifyCriticalParameterWindow) { }
        #endregion

        #region protected Members
        protected override void SetMaskFormat()
        {
            try
            {
                // If this throws, the catch below logs the exception and MaskFormat keeps its
                // previous value.
                GenerateMaskFormat();

                if(_subscription != null)
                {
                    _subscription.Dispose();
                    _subscription = null;
                }
            }
            catch (Exception ex)
            {
                var logEntry = new ParameterLogEntry("An Exception occured while processing parameter DoSetMaskFormat.", new[] { BrowsePath }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
            }
        }
        protected override void GenerateMaskFormat()
        {
            // With no Size, no mask is produced and MaskFormat stays as it was.
            if ((Size != null))
            {
                // The quantifier caps the length at Size.Data characters, so Size.Data 8 gives
                // {1,8}. If Size.Data is null, the concatenation adds an empty string and the
                // quantifier becomes {1,}, which allows one or more characters.
                MaskFormat = @"[A-Z0-9\ \@\[\]\\\^\_\!\""\#\$\%\&\'\(\)\*\+\,\-\.\/\:\;\<\=\>\?]{1," + Size.Data?.ToString() + "}";
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The task is not awaited, so Dispose returns and base disposal proceeds before
                // UnsubscribeAsync completes.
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

            disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
