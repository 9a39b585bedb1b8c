/*
 * Wraps a command and its label for one button, rejecting a null logger, a null command and a null
 * or empty label at construction so both values are set from then on. Dispose then disposes the
 * command when it implements IDisposable, clears it and blanks the label, so the button exposes no
 * action afterwards.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using System;
using System.Windows.Input;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    /// <summary>
    /// Button properties
    /// </summary>
    public class ButtonViewModel : IButton, IDisposable
    {
        private ICommand _command;
        private string _label;

        private readonly ILogger _logger;

        /// <summary>
        /// Command that holds the action to be done
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }

            private set
            {
                _command = value;
            }
        }

        /// <summary>
        /// Button text
        /// </summary>
        public string Label
        {
            get
            {
                return _label;
            }

            private set
            {
                _label = value;
            }
        }

        /// <summary>
        /// Constructor to initialize parameters
        /// </summary>
        /// <param name="logger">Logger service instance</param>
        /// <param name="command">Command that holds the action to be done</param>
        /// <param name="label">Button text</param>
        public ButtonViewModel(ILogger logger, ICommand command, string label)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            else if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            else if (string.IsNullOrEmpty(label))
            {
                // An empty label is rejected with the same ArgumentNullException as a null one.
                throw new ArgumentNullException(nameof(label));
            }
            else
            {
                _logger = logger;
                Command = command;
                Label = label;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            switch (disposing)
            {
                case true:
                    // The command is disposed only when it implements IDisposable; other commands
                    // are just dropped.
                    var command = Command as IDisposable;
                    // After a first Dispose the command is null, so a repeated Dispose skips this
                    // call and just resets the fields again.
                    command?.Dispose();
                    Command = null;
                    Label = string.Empty;
                    break;
                // The public Dispose always passes true, so this branch does nothing.
                default:
                    return;
            }
        }
    }
}
