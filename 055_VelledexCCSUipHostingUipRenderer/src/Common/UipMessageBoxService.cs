/*
 * Shows WPF message boxes for one UIP and logs each one through the injected logger. Before the
 * dialog opens, an Information entry lists the arguments it was given: text, caption, button and
 * icon. After the dialog closes, a second entry records the result. Every overload calls
 * MessageBox.Show on the calling thread and wraps its result in an already-completed Task, so an
 * awaiting caller resumes only after the user has dismissed the box. Shorter overloads fill in the
 * missing arguments with an OK button, no icon and, when no caption is given, the system id.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Logging;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    public class UipMessageBoxService : IUipMessageBoxService
    {
        /// <summary>
        /// Attached to every log entry, and its ToString form becomes the caption in the text-only
        /// overload.
        /// </summary>
        private readonly SystemId _systemId;
        /// <summary>
        /// Attached to every log entry alongside the system id; the constructor rejects Guid.Empty.
        /// </summary>
        private readonly Guid _uipId;
        private readonly ILogger _logger;

        /// <summary>
        /// All three dependencies are checked here so the overloads can use them without further
        /// checks: a null systemId or logger, or an empty uipId, throws before any field is set.
        /// </summary>
        public UipMessageBoxService(SystemId systemId, Guid uipId, ILogger logger)
        {
            if (systemId == null) throw new ArgumentNullException("systemId");
            if (uipId == Guid.Empty) throw new ArgumentException("uipId");
            if (logger == null) throw new ArgumentException("logger");

            _systemId = systemId;
            this._uipId = uipId;
            this._logger = logger;
        }

        /// <summary>
        /// This is the only overload that uses a fallback result. defaultResult is not passed to
        /// MessageBox.Show; it replaces the returned value only when the dialog yields None.
        /// </summary>
        public Task<System.Windows.MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult)
        {
            var sb = new StringBuilder();
            sb.Append("Showing MessageBox info:");
            sb.AppendLine();
            // Each detail goes on its own tab-indented line under the heading, for example a line
            // reading Text: Save changes? followed by a Caption line.
            sb.Append("\tText: " + messageBoxText);
            sb.AppendLine();
            sb.Append("\tCaption: " + caption);
            sb.AppendLine();
            sb.Append("\tButton: " + button.ToString());
            sb.AppendLine();
            sb.Append("\tIcon: " + icon.ToString());

            var logMessage = new UipMessageBoxServiceLogEntry(sb.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            // Blocks the calling thread until the user closes the dialog.
            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);

            // For example, if Show returns None and defaultResult is Cancel, a Warning entry
            // ending in "defaulting result to Cancel" is logged and Cancel is returned.
            if (result == System.Windows.MessageBoxResult.None)
            {
                logMessage = new UipMessageBoxServiceLogEntry("User did not respond to the MessageBox... defaulting result to " + defaultResult.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Warning);
                _logger.Log(logMessage);
                result = defaultResult;
            }
            else
            {
                logMessage = new UipMessageBoxServiceLogEntry("User clicked the [" + result.ToString() + "] button from the message box.", _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
                _logger.Log(logMessage);
            }


            // Returns a task that has already completed. No work is scheduled elsewhere, so code
            // awaiting it continues synchronously with the chosen result.
            return Task.FromResult(result);
        }

        /// <summary>
        /// Whatever Show returns, including None, is logged as a click and returned unchanged.
        /// </summary>
        public Task<System.Windows.MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            var sb = new StringBuilder();
            sb.Append("Showing MessageBox Info:");
            sb.AppendLine();
            sb.Append("\tText: " + messageBoxText);
            sb.AppendLine();
            sb.Append("\tCaption: " + caption);
            sb.AppendLine();
            sb.Append("\tButton: " + button.ToString());
            sb.AppendLine();
            sb.Append("\tIcon: " + icon.ToString());

            var logMessage = new UipMessageBoxServiceLogEntry(sb.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);

            logMessage = new UipMessageBoxServiceLogEntry("User clicked the [" + result.ToString() + "] button from the message box.", _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            return Task.FromResult(result);
        }

        /// <summary>
        /// With no icon supplied, the log text has no Icon line and the box is shown with
        /// MessageBoxImage.None.
        /// </summary>
        public Task<System.Windows.MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, System.Windows.MessageBoxButton button)
        {
            var sb = new StringBuilder();
            sb.Append("Showing MessageBox info:");
            sb.AppendLine();
            sb.Append("\tText: " + messageBoxText);
            sb.AppendLine();
            sb.Append("\tCaption: " + caption);
            sb.AppendLine();
            sb.Append("\tButton: " + button.ToString());

            var logMessage = new UipMessageBoxServiceLogEntry(sb.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            var result = System.Windows.MessageBox.Show(messageBoxText, caption, button, System.Windows.MessageBoxImage.None);

            logMessage = new UipMessageBoxServiceLogEntry("User clicked the [" + result.ToString() + "] button from the message box.", _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            return Task.FromResult(result);
        }

        /// <summary>
        /// Only an OK button is offered, so any result comes from that button or from closing the
        /// box.
        /// </summary>
        public Task<System.Windows.MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption)
        {
            var sb = new StringBuilder();
            sb.Append("Showing MessageBox info:");
            sb.AppendLine();
            sb.Append("\tText: " + messageBoxText);
            sb.AppendLine();
            sb.Append("\tCaption: " + caption);

            var logMessage = new UipMessageBoxServiceLogEntry(sb.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            var result = System.Windows.MessageBox.Show(messageBoxText, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);

            logMessage = new UipMessageBoxServiceLogEntry("User clicked the [" + result.ToString() + "] button from the message box.", _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            return Task.FromResult(result);
        }

        /// <summary>
        /// The log entry records only the text. The title bar shows the system id's string form
        /// instead of a caller-supplied caption.
        /// </summary>
        public Task<System.Windows.MessageBoxResult> ShowMessageBoxAsync(string messageBoxText)
        {
            var sb = new StringBuilder();
            sb.Append("Showing MessageBox info:");
            sb.AppendLine();
            sb.Append("\tText: " + messageBoxText);

            var logMessage = new UipMessageBoxServiceLogEntry(sb.ToString(), _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            // The result can still differ from OK if the user closes the box by other means, and
            // it is logged as a click whatever its value.
            var result = System.Windows.MessageBox.Show(messageBoxText, _systemId.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);

            logMessage = new UipMessageBoxServiceLogEntry("User clicked the [" + result.ToString() + "] button from the message box.", _systemId, _uipId, System.Diagnostics.TraceEventType.Information);
            _logger.Log(logMessage);

            return Task.FromResult(result);
        }
    }
}
