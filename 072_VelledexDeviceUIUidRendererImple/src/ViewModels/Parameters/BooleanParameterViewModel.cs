using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// ParameterViewModel class for Boolean data types.
    /// Handles the functionality of a parameter for a Boolean parameter.
    /// </summary>
    public class BooleanParameterViewModel : ParameterViewModel
    {
        #region Private Data
        /// <summary>
        /// Stops Dispose from running the teardown twice.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Starts as an empty list so the constructor can add the two choices.
        /// </summary>
        private IList _booleanItemSource = new List<string>();
        #endregion
        #region Public Properties

        public IList BooleanItemSource
        {
            get { return _booleanItemSource; }
            set { RaiseAndSetIfChanged("BooleanItemSource", ref _booleanItemSource, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the BooleanParameterViewModel class.
        /// </summary>
        /// <param name="attributeViewModelFactoryRegistry">IAttributeViewModelFactoryRegistry instance</param>
        /// <param name="hostActionNotificationService">IActionNotificationService instance</param>
        /// <param name="isMarkedForTransferParameterHostCallback">IIsMarkedForTransferParameterHostCallback instance</param>
        /// <param name="uid">IParameterBase instance</param>
        /// <param name="shouldShowVerticalParameters">A boolean value to indicate whether the parameter to be rendered vertically. Optional</param>
        public BooleanParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid, bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // "False" is added first, so it sits at index 0 and "True" at index 1.
            this.BooleanItemSource.Add("False");
            this.BooleanItemSource.Add("True");
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Registers this instance to receive error notices from the Size attribute.
        /// </summary>
        private void InitializeViewModel()
        {
            this.Size.PropertyErrorNotificationCallback = this;
        }

        /// <summary>
        /// Validates the input given by the end user
        /// </summary>
        protected override void ValidateUserInput()
        {
            bool booleanValueAttributeValue;

            try
            {
                // An empty value counts as valid, and the conversion below is skipped.
                if (this.Value == null)
                {
                    SetValueValidity(true);
                    return;
                }

                // This compares the type of the view model in Value with bool, not the type of its
                // data. When they differ, the data is converted and written back.
                if (this.Value.GetType() != typeof(bool))
                {
                    // Convert.ToBoolean accepts "True"/"False" text or numbers (non-zero is true).
                    // Other strings throw a FormatException, which the catch block below handles.
                    booleanValueAttributeValue = Convert.ToBoolean((this.Value as IAttributeViewModel).Data);
                    (this.Value as IOverruleDataAttributeViewModel).SetData(booleanValueAttributeValue);
                }

                SetValueValidity(true);
            }
            catch (Exception exception)
            {
                if (Logger != null)
                {
                    LogEntry logError = new LogEntry("Error on BooleanParameterViewModel::IsValueValid- False", TraceEventType.Error);
                    logError.ExtendedProperties.Add("Exception", exception);
                    Logger.Log(logError);
                }
                GenerateWriteExceptionMessage(exception.Message);
                // A failed conversion shows the exception text and marks the value invalid, so the
                // bad input is not stored.
                SetValueValidity(false);
            }
        }

        /// <summary>
        /// To add other IAttributeViewModel.Attributes that are needs to be subsrcibed to current parameter
        /// </summary>
        /// <returns>A list of IAttributeViewModel instance</returns>
        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            // Size is subscribed on top of the base attributes, so this parameter also reacts to
            // changes in Size.
            return new List<IAttributeViewModel> { Size };
        }

        /// <summary>
        /// Release all resources in use.
        /// </summary>
        /// <param name="disposing">Boolean value to indicate whether managed resource to be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {

                if (disposing)
                {
                    // The unsubscribe and attribute disposal run on a background task that nobody
                    // awaits. Dispose returns before they finish, and any exception they throw is
                    // not seen here.
                    Task.Run((Func<Task>)(async () =>
                    {
                        await this.UnsubscribeAsync();
                        this.Class.Dispose();
                        this.Size.Dispose();
                    })).ConfigureAwait(false);
                }
                // The flag is set right away, not when the background work ends, so a second
                // Dispose call does nothing even while that work is still running.
                _disposed = true;
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
