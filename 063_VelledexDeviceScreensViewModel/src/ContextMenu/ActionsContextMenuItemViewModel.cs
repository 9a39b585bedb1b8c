/*
 * Turns a menu description (a name, an optional command and optional child items) into a bindable
 * context-menu item. Children are built recursively into SubMenuActions: separator children become
 * separator view models, and other non-action children are dropped. The command is not bound
 * directly. Action wraps it in a CommonAsyncCommand that calls Execute, which checks CanExecute
 * again, runs the command and turns any exception into a log entry and an error-handler report.
 * Every item in the tree shares the logger and error handler passed to the root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    public class ActionsContextMenuItemViewModel : ContextMenuItemViewModelBase, IMenuActionItemViewModel
    {
        private readonly ILogger _logger;
        private readonly IDeviceScreenErrorHandler _errorHandler;

        private string _displayName;

        public string DisplayName
        {
            get => _displayName;
            set => RaiseAndSetIfChanged(nameof(DisplayName), ref _displayName, value);
        }

        private ICommand _action;

        public ICommand Action
        {
            get => _action;
            set => RaiseAndSetIfChanged(nameof(Action), ref _action, value);
        }

        private ObservableCollection<IMenuItemViewModel> _subMenuActions;

        public ObservableCollection<IMenuItemViewModel> SubMenuActions
        {
            get => _subMenuActions;
            set => RaiseAndSetIfChanged(nameof(SubMenuActions), ref _subMenuActions, value);
        }

       

        private bool _isMenuItemEnabled;

        public bool IsMenuItemEnabled
        {
            get => _isMenuItemEnabled;
            set => RaiseAndSetIfChanged(nameof(IsMenuItemEnabled), ref _isMenuItemEnabled, value);
        }


        /// <summary>
        /// A null command is allowed only when a child list is given, even an empty one; such an
        /// item has no Action and stays disabled. Name, logger and error handler are required, and
        /// the command check runs before the logger check.
        /// </summary>
        public ActionsContextMenuItemViewModel(string name, ICommand action, IReadOnlyCollection<IMenuItem> subMenuItems, ILogger logger, IDeviceScreenErrorHandler errorHandler)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            DisplayName = name;

            if (action != null)
            {
                // The enabled state is read once, here, with a null parameter; nothing in this
                // class updates it afterwards.
                IsMenuItemEnabled = action.CanExecute(null);
                Action = new CommonAsyncCommand((x) => Execute(action));
            }
            else if (subMenuItems == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            SubMenuActions = new ObservableCollection<IMenuItemViewModel>();

            if (subMenuItems != null && subMenuItems.Count > 0)
            {
                foreach (var child in subMenuItems)
                {
                    if (child is IMenuSeparatorItem)
                    {
                        ContextMenuSeparatorItemViewModel separator = new ContextMenuSeparatorItemViewModel();
                        SubMenuActions.Add(separator);
                        continue;
                    }

                    // Children that are neither separators nor action items are skipped without
                    // error.
                    if (!(child is IMenuActionItem menuActionItemChild))
                    {
                        continue;
                    }

                    string childName = menuActionItemChild.GetName();
                    ICommand command = menuActionItemChild.GetCommand();
                    var subMenuItemsChild = menuActionItemChild.SubMenu();
                    // A child with neither a command nor a submenu throws here, which aborts
                    // building this whole item and its parents.
                    var subMenuViewModel = new ActionsContextMenuItemViewModel(childName, command, subMenuItemsChild, logger, errorHandler);
                    SubMenuActions.Add(subMenuViewModel);
                }
            }

            IsSeparator = false;
        }

        private void Execute(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // The display name is the parameter for both CanExecute and Execute; when the command
            // refuses, the click does nothing.
            if (!command.CanExecute(DisplayName))
            {
                return;
            }

            try
            {
                command.Execute(DisplayName);
            }
            catch (Exception ex)
            {
                // A failure is logged with the exception under ExtendedProperties, then reported
                // to the error handler; the exception is not rethrown.
                LogEntry logEntry = new LogEntry("Error launching " + DisplayName, new List<string>
                {
                    "DeviceScreenMenuActionItemViewModel"
                }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(logEntry);
                _errorHandler?.HandleError("DeviceScreenMenuActionItemViewModel", nameof(Execute), "Error launching " + DisplayName, ex,
                    ErrorDisposition.OperationNoLongerAvailable);
            }
        }

        /// <summary>
        /// Disposes the error handler when it is disposable, then drops the command and the submenu
        /// list without disposing the children.
        /// </summary>
        public void Dispose()
        {
            (_errorHandler as IDisposable)?.Dispose();
            Action = null;
            _subMenuActions?.Clear();
            _subMenuActions = null;
        }
    }
}
