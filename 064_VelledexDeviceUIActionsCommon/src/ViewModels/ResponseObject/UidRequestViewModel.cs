using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Linq;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject
{
    /// <summary>
    /// Action Response ViewModel
    /// </summary>
    public class UidRequestViewModel : BaseViewModel, IUidRequest, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Contains Ui Renderer Instance.
        /// </summary>
        public IUidRenderer Renderer
        {
            get { return _uidRenderer; }
            private set { this.RaiseAndSetIfChanged(nameof(Renderer), ref _uidRenderer, value); }
        }

        /// <summary>
        /// List of IButton for this Action.
        /// </summary>
        public IList<IButton> Buttons
        {
            get { return _buttons; }
            private set { _buttons = value; }
        }

        /// <summary>
        /// Action Response Object Gets set when user input is done.
        /// The instance type depends on ResponseMapper Type
        /// </summary>
        public IActionResponseObject SelectionItemResponseObject
        {
            get { return _actionResponseObject; }
            private set
            {
               _actionResponseObject = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="sendCommand">Send Command to send Response Mapper</param>
        /// <param name="actionItemFactory">Instance of IActionItemFactory</param>
        /// <param name="uidRequestSpecifier">Action Handler request specifier. </param>
        public UidRequestViewModel(ILogger logger, ICommand sendCommand, IActionItemFactory actionItemFactory, UidRequestSpecifier uidRequestSpecifier)
        {
            // All four arguments are required; each is used while the constructor runs or when a
            // button is pressed.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (actionItemFactory == null)
            {
                throw new ArgumentNullException("actionItemFactory");
            }

            if (uidRequestSpecifier == null)
            {
                throw new ArgumentNullException("uidRequestSpecifier");
            }

            if (sendCommand == null)
            {
                throw new ArgumentNullException("sendCommand");
            }

            _logger = logger;
            _actionItemFactory = actionItemFactory;
            _actionSpecifier = uidRequestSpecifier;
            _sendCommand = sendCommand;

            // Identify the response type draw the respective UI. 
            SelectionItemResponseObject = _actionItemFactory.CreateActionResponseObject(_actionSpecifier);
            // The response object must be created before the buttons, because pressing a button
            // writes the chosen index into it.
            Buttons = GetButtons();
            // The renderer is built from the Uid of the same request specifier.
            Renderer = _actionItemFactory.CreateUidViewModel(_actionSpecifier.Uid);
        }

        /// <summary>
        /// Gets List of IButton for this action.
        /// </summary>
        /// <returns>List of IButton.</returns>
        private IList<IButton> GetButtons()
        {
            IList<IButton> buttons = new List<IButton>();
            // Null entries in the specifier's button list are skipped, so the button count can be
            // lower than the item count.
            foreach (SelectionItem item in _actionSpecifier.Buttons)
            {
                if (item != null)
                {
                    // Each lambda captures its own loop item, so every button sends the index of
                    // its own choice; the command parameter is ignored.
                    RelayCommand selectCommand =  new RelayCommand((parameter) => BuildCommands(item.Index));
                    ButtonViewModel button = new ButtonViewModel(_logger, selectCommand, item.Item);
                    buttons.Add(button);
                }
            }

            return buttons;
        }

        private void BuildCommands(uint selectedIndex)
        {
            try
            {
                // The response object from the factory must implement ISelectionItem; otherwise
                // the choice is not recorded and nothing is sent.
                if (SelectionItemResponseObject is ISelectionItem)
                {
                    (SelectionItemResponseObject as ISelectionItem).SelectedIndex = selectedIndex;
                    // The index is set before sending, so the send command reads the chosen value
                    // from the response object.
                    _sendCommand.Execute(null);
                }
                else
                {
                    // This exception is caught just below and only logged, so a wrong response
                    // type never reaches the caller of the button command.
                    throw new Exception("Invalid SelectionItemResponseObject Invalid Type, Should be of type ISelectionItem");
                }
            }
            catch (Exception ex)
            {
                // Errors from the send command are logged here too and do not propagate out of the
                // button press.
                _logger.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}] An exception occurred while Sending Response from UidRequest. " + "\nException: {1}.",
                    GetType().Name, ex), TraceEventType.Error));
            }

        }

        #region Destructor/IDisposable.Dispose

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
            // This class has no finalizer, so release happens only on an explicit Dispose call.
            if (disposing)
            {
                try
                {
                    _actionItemFactory = null;
                    _actionSpecifier = null;
                    _sendCommand = null;
                    _actionItemFactory =  null;
                    // The renderer and each button are cast to IDisposable; an implementation that
                    // lacks it throws, which the catch below logs and which ends the rest of the
                    // release.
                    if (Renderer != null)
                    {
                        ((IDisposable)Renderer).Dispose();
                        Renderer = null;
                    }
                    // Buttons are disposed before the list is cleared and dropped, so none of them
                    // remains undisposed.
                    if (Buttons != null)
                    {
                        foreach (IButton button in Buttons)
                        {
                            if (button != null)
                            {
                                ((IDisposable)button).Dispose();
                            }
                        }
                        Buttons.Clear();

                        Buttons = null;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}] An exception occurred while destroying UidRequest Vm. " + "\nException: {1}.",
                        GetType().Name, ex), TraceEventType.Error));
                }
            }
        }

        #endregion Destructor/IDisposable.Dispose

        #region Private Variables

        /// <summary>
        /// List of Action Buttons
        /// </summary>
        private IList<IButton> _buttons;
        private ICommand _sendCommand;
        private UidRequestSpecifier _actionSpecifier;
        private IUidRenderer _uidRenderer;
        private readonly ILogger _logger;
        private IActionItemFactory _actionItemFactory;
        private IActionResponseObject _actionResponseObject;
        #endregion
    }
}
