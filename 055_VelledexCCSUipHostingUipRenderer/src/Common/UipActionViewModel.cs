/*
 * Base view model for a UIP action button: subclasses supply the action and its error code, while
 * this class owns the caption, the enabled state and a DelegateCommand bound to ExecuteAction and
 * CanExecute. Changing the enabled state raises both PropertyChanged and the command's
 * CanExecuteChanged, and a throwing action is logged and reported rather than escaping the
 * command.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Logging;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    /// <summary>
    /// One button of the UIP's action panel: its caption, enabled state and the command that runs
    /// the action in the UIP. A failing action is logged and reported to the error callback with
    /// the action's error code.
    /// </summary>
    public abstract class UipActionViewModel : BaseViewModel, IUipActionViewModel
    {
        private readonly SystemId _systemId;
        private readonly IUipInstanceId _uipInstanceId;
        private readonly IUipErrorCallback _uipErrorCallback;
        private readonly IUipErrorCodeMessageService _uipErrorCodeMessageService;
        private bool _isEnabled;

        protected UipActionViewModel(SystemId systemId, IUipInstanceId uipInstanceId, string label, bool isEnabled, IUipErrorCallback uipErrorCallback, Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
            : base(dispatcher, logger)
        {
            // System id, UIP instance id and message service are required; the error callback may
            // be null, in which case failures are only logged.
            _systemId = systemId ?? throw new ArgumentNullException(nameof(systemId));
            _uipInstanceId = uipInstanceId ?? throw new ArgumentNullException(nameof(uipInstanceId));
            _uipErrorCallback = uipErrorCallback;
            _uipErrorCodeMessageService = uipErrorCodeMessageService ?? throw new ArgumentNullException(nameof(uipErrorCodeMessageService));
            Label = label;
            _isEnabled = isEnabled;
            ButtonCommand = new DelegateCommand(ExecuteAction, CanExecute);
        }

        public string Label { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            // Raising CanExecuteChanged makes a bound button query CanExecute again, which returns
            // this value; without it the button keeps its previous enabled state.
            protected set
            {
                _isEnabled = value;
                OnPropertyChanged();
                ButtonCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand ButtonCommand { get; }

        /// <summary>The error code reported when the action fails in the UIP.</summary>
        protected abstract UipErrorCodes FailureErrorCode { get; }

        /// <summary>Runs the action in the UIP.</summary>
        protected abstract void Execute();

        /// <summary>
        /// No exception leaves this method: a failure is logged with the exception and passed to
        /// the error callback with the subclass's FailureErrorCode, e.g. a throwing OK action
        /// reports ErrorExecutingOkAction.
        /// </summary>
        public void ExecuteAction(object parameter)
        {
            try
            {
                Logger.Log(new UipRendererViewModelLogEntry($"Executing UIP action [{Label}]", _systemId, _uipInstanceId.UipId, TraceEventType.Information));
                Execute();
            }
            catch (Exception ex)
            {
                var logEntry = new UipRendererViewModelLogEntry($"The UIP action [{Label}] failed.", _systemId, _uipInstanceId.UipId, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
                _uipErrorCallback?.OnUipErrorAsync(new UipErrorInformationWithException(_systemId, _uipInstanceId, FailureErrorCode, _uipErrorCodeMessageService, ex));
            }
        }

        /// <summary>
        /// The parameter is ignored; the command can run exactly when IsEnabled is true.
        /// </summary>
        public bool CanExecute(object parameter) => IsEnabled;
    }
}
