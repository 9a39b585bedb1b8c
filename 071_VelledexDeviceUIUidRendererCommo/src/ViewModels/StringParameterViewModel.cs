/*
 * Base view model for string-valued parameters whose subclasses build an input mask. The
 * constructor registers the instance as the value-change callback of the Size attribute, so later
 * changes to Size reach NotifyValueChange and rerun SetMaskFormat. InitializeDataAsync awaits base
 * initialization, then calls SetMaskFormat and GenerateMaskFormat. AssessEditBehavior raises the
 * UI modification flag when the value differs from its cache. Dispose does its work once,
 * unsubscribing and disposing Size.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract class StringParameterViewModel : ParameterViewModel, IStringParameterViewModel, INotifyValueChangeCallback
    {
        private string maskFormat;
        private bool disposed;

        /// <summary>
        /// Size must already be non-null and implement INotifyValueChange when this runs, or the
        /// member access or explicit cast throws.
        /// </summary>
        protected StringParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(
                attributeViewModelFactoryRegistry,
                hostActionNotificationService,
                isMarkedForTransferParameterHostCallback,
                uid,
                shouldShowVerticalParameters,
                logger,
                eventAggregator,
                isFromModifyCriticalParameterWindow)
        {
            ((INotifyValueChange)Size).NotifyValueChangeCallback = (INotifyValueChangeCallback)this;
        }

        #region Public Properties

        public string MaskFormat
        {
            get => this.maskFormat;
            set => RaiseAndSetIfChanged(nameof(MaskFormat), ref this.maskFormat, value);
        }

        #endregion

        #region Public Methods

        protected abstract void GenerateMaskFormat();

        protected abstract void SetMaskFormat();

        public override void AssessEditBehavior()
        {
            // The flag is true only when the current data no longer matches the cached data, so an
            // edit that restores the cached value clears it.
            ValueModificationFromUiFlagService.SetModificationFlag(!Value.IsCurrentDataEqualToCache());
            // The flag's Boolean is upper-cased before logging, so the entry ends in "TRUE" or
            // "FALSE".
            Logger.Log(new ParameterLogEntry(this.GetType().Name + ": Set UI Modification flag to " + ValueModificationFromUiFlagService.IsBeingModified().ToString().ToUpper(), TraceEventType.Information));
            base.AssessEditBehavior();
        }

        /// <summary>
        /// Initializes the actual Data of the ItemViewModel
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public override async Task<Status> InitializeDataAsync()
        {
            await base.InitializeDataAsync();
            // Both mask methods run only after the awaited base initialization finishes, so they
            // see the loaded data; the returned Status is always a new success.
            SetMaskFormat();
            GenerateMaskFormat();
            return new Status(null, Velledex.CCS.Common.Status.StatusType.Success, true);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returning Size here adds it to the attributes this view model subscribes to, alongside
        /// those handled by the base class.
        /// </summary>
        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            return new List<IAttributeViewModel>()
            {
                Size
            };
        }

        private void InitializeNotificationCallback()
        {
            Class.PropertyErrorNotificationCallback = (IAttributeNotificationCallback)this;
            Size.PropertyErrorNotificationCallback = (IAttributeNotificationCallback)this;
        }

        /// <summary>
        /// propertyName is ignored: any Size notification recomputes the mask via SetMaskFormat,
        /// and GenerateMaskFormat is not rerun.
        /// </summary>
        public void NotifyValueChange(string propertyName)
        {
            if (Size != null)
            {
                SetMaskFormat();
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Inheritable safe dispose.
        /// </summary>
        /// <param name="disposing">
        /// Called from destructor if false else called from explicit Dispose if true.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The disposed guard makes repeated calls no-ops, so Size and the base class are
            // disposed only on the first call.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Unsubscribing runs on the thread pool without being awaited, so Dispose can
                    // return before it completes.
                    Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
                    Size.Dispose();
                }

                this.disposed = true;
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
