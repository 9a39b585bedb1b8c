using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Date parameter view model.
    /// </summary>
    public class DateParameterViewModel : ParameterViewModel
    {
        /// <summary>
        /// Object disposed flag.
        /// Avoid double dispose calls from base class (IDisposable).
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateParameterViewModel" /> class.
        /// </summary>
        /// <param name="attributeViewModelFactoryRegistry">Attribute Factory</param>
        /// <param name="hostActionNotificationService">Notification service for the host.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">Is marked for transfer parameter host callback.</param>
        /// <param name="uid">The Parameter.</param>
        /// <param name="shouldShowVerticalParameters">If set to <c>true</c> always show vertical parameters. Defaults to <c>false</c>.</param>
        /// <param name="logger">An Ilogger implementation for logging errors.</param>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="isFromModifyCriticalParameterWindow"> if Date parameter is from modifies critical parameters window true or else false </param>
        public DateParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow
        )
            : base(
                attributeViewModelFactoryRegistry,
                hostActionNotificationService,
                isMarkedForTransferParameterHostCallback,
                uid,
                shouldShowVerticalParameters,
                logger,
                eventAggregator,
                isFromModifyCriticalParameterWindow
            )
        {
            // Route error notifications for the Class and Size attributes back to this view model,
            // so a failure on either attribute can be reported against this parameter.
            this.Class.PropertyErrorNotificationCallback = this;
            this.Size.PropertyErrorNotificationCallback = this;
        }

        /// <summary>
        /// Get the list of additional attributes to be subscribed
        /// to along with the parameter attributes.
        /// </summary>
        /// <returns>
        /// A list with the additonal attributes.
        /// </returns>
        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            // Size is subscribed along with the parameter's own attributes so it is kept current;
            // Class is not in this list.
            return new List<IAttributeViewModel>
            {
                Size
            };
        }

        /// <summary>
        /// Dispose or finalize this parameter. This is the virtual
        /// method that help provide for the correct implementation
        /// of the non-virtual Dispose via the Template Method Pattern
        /// and for aknowledging that unmanaged resources are used.
        /// </summary>
        /// <remarks>
        /// If Dispose is called multiple times, this method will
        /// exit before executing more than once.
        /// </remarks>
        /// <param name="disposing">
        /// if set to <c>true</c> method is being called from <see cref="IDisposable"></see> inteface.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed == false)
            {
                if (disposing == true)
                {
                    // Cleanup runs on a thread-pool task and is not awaited, so Dispose returns
                    // before unsubscribe finishes and any exception from CleanUp is not observed
                    // here.
                    Task.Run(async () => await this.CleanUp()).ConfigureAwait(false);
                }

                // Set before calling the base class, so a second call takes the early-return
                // branch and the base Dispose runs at most once.
                this.isDisposed = true;
            }
            else
            {
                // Nothing to cleanup here, by NOT doing "base.Dispose(disposing);" we are
                // eliminating any future additional calls to Dispose.
                return;
            }

            // Reached only on the first call, with either value of disposing.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clean up the object on separate task to unblock ui thread.
        /// </summary>
        /// <returns>The clean up task.</returns>
        private async Task CleanUp()
        {
            // Unsubscribe first so no further updates arrive for attributes that are disposed just
            // after; the returned status is not checked.
            Status unSubScribestatus = await this.UnsubscribeAsync();
            this.Class.Dispose();
            this.Size.Dispose();
        }

        /// <summary>
        /// Validate user inputs.
        /// </summary>
        protected override void ValidateUserInput()
        {
            try
            {
                // A null Value skips validation entirely and leaves the current validity flag
                // unchanged.
                switch (this.Value)
                {
                    // Out of January 1, 1900 to December 31, 2155
                    case null:
                        return;
                    default:
                        // Only the year is compared, so any day from 1900-01-01 to 2155-12-31
                        // passes; 1899-12-31 and 2156-01-01 fail. Data must hold a boxed DateTime
                        // or the cast throws and the catch marks the value invalid.
                        if ((((DateTime)this.Value.Data).Year > 2155) || (((DateTime)this.Value.Data).Year < 1900))
                        {
                            this.GenerateInvalidInputMsg();
                            this.SetValueValidity(false);
                        }
                        else
                        {
                            this.SetValueValidity(true);
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                if (this.Logger != null)
                {
                    // Value is not null here, since the null case returned earlier.
                    var msg = string.Format("Error on DateParameterViewModel::IsValueValid {0}", this.Value.IsValid);
                    LogEntry log = new LogEntry(msg, System.Diagnostics.TraceEventType.Error);
                    log.ExtendedProperties.Add("Exception", e);
                    this.Logger.Log(log);
                }

                // A failed check, such as a bad cast, is shown to the user with the exception text
                // and also leaves the value marked invalid.
                this.GenerateWriteExceptionMessage(e.Message);
                this.SetValueValidity(false);
            }
        }

        /// <summary>
        /// Generate Invalid Input Message.
        /// </summary>
        protected override void GenerateInvalidInputMsg()
        {
            // The date check is a local implementation. Not checking the Error attribute
            // because the host is not giving us a value for that attirbute.
            if (this.PopupBalloonInfoData != null)
            {
                // The base message is built first and then its balloon text is overwritten with
                // the date-range wording below.
                base.GenerateInvalidInputMsg();
                string msg = ErrorMessages.InvalidParameterValueOnDateTime;

                // Keep this range text in step with the year limits in ValidateUserInput.
                msg = msg + " (1900 – 2155)";

                this.PopupBalloonInfoData.BalloonMessage = msg;
            }
        }
    }
}
