using System;
using System.Diagnostics;
using System.Globalization;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Common.Resources;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.BalloonPopup;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject
{
    /// <summary>
    /// Represents a view model for Input  Value Response object
    /// </summary>
    public class InputLocalVariableViewModel : BaseViewModel, IInputLocalVariable, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Gets/Sets the Input Local Variable Value 
        /// </summary>
        public object Value
        {
            get => _value;
            set => RaiseAndSetIfChanged(nameof(Value), ref _value, value);
        }

        /// <summary>
        /// Gets/Sets the input validation status
        /// </summary>
        public bool IsInputValid
        {
            get => _isInputValid;
            set => RaiseAndSetIfChanged(nameof(IsInputValid), ref _isInputValid, value);
        }

        /// <summary>
        /// Gets the popup balloon info.
        /// </summary>
        /// <value>The popup balloon information.</value>
        public IBalloonInfoData PopupBalloonInfoData
        {
            get => _popupBalloonInfoData;
            private set => _popupBalloonInfoData = value;
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="value">Input value object</param>
        public InputLocalVariableViewModel(ILogger logger,
            object value)
        {
            // Both arguments are required; the type name of value is used for the balloon message,
            // so it cannot be null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // values for the member
            this.Value = value;
            // Input starts out valid, so the balloon message stays unused until a validation sets
            // this to false.
            this.IsInputValid = true;
            this._logger = logger;
            // The balloon data is created here and only replaced with null by Dispose; a caller
            // must not read its message after disposal.
            this.PopupBalloonInfoData = new BalloonInfoData();
            string inputText = actionStrings.GetString("InvalidInput");
            // The message joins the localized text with the runtime type name of the starting
            // value, e.g. "<InvalidInput text> Int32." for a boxed int.
            this.PopupBalloonInfoData.BalloonMessage = string.Format(CultureInfo.CurrentCulture,"{0} {1}.", inputText, value.GetType().Name);
        }

        #region Destructor/IDisposable.Dispose

        /// <summary>
        /// Destructor to release memory. 
        /// </summary>
        ~InputLocalVariableViewModel()
        {
            // The finalizer calls the public Dispose, which passes true, so managed members are
            // released here as well as on an explicit call.
            _logger?.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}]Destruction Started.", GetType().Name),
                TraceEventType.Information));

            Dispose();

            _logger?.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}]Destruction Completed.", GetType().Name),
                TraceEventType.Information));
        }

        /// <summary>
        /// Releases memory
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Release all acquired memory in this call,
        /// But this must not call destructor.
        /// </summary>
        /// <param name="disposing">
        /// if true, signals that disposing method is called from Dispose
        /// if false, signals that disposing method is called from destructor.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Only the managed release path exists; a call with false does nothing.
            if (disposing)
            {
                try
                {
                    // The strings object is nulled after disposal so that a second Dispose call
                    // skips it through the null-conditional.
                    actionStrings?.Dispose();
                    actionStrings = null;
                    // Setting Value through the property raises a change notification, so bound
                    // views see null after disposal.
                    Value = null;
                    this.PopupBalloonInfoData = null;
                }
                catch (Exception ex)
                {
                    // Errors during release are logged and swallowed so that disposal, including
                    // from the finalizer, never throws.
                    _logger.Log(new LogEntry( string.Format(CultureInfo.CurrentCulture, "[{0}] Error while disposing: {1}", GetType().Name, ex),
                        TraceEventType.Error));
                }
            }
        }
        #endregion Destructor/IDisposable.Dispose

        #region Private Variables

        private ILogger _logger;
        /// <summary>
        /// Holds the Input Local Variable Value 
        /// </summary>
        private object _value;

        /// <summary>
        /// Validation status 
        /// </summary>
        private bool _isInputValid;

        /// <summary>
        /// Command Popup baloon data.
        /// </summary>
         IBalloonInfoData _popupBalloonInfoData;

        /// <summary>
        /// Object to hold Action Strings
        /// </summary>
        ActionStrings actionStrings = new ActionStrings();

        #endregion
    }
}
