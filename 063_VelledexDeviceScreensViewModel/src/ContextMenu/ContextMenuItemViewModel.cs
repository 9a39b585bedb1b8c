/*
 * Builds the view model for one context menu entry and, through recursion, for its whole submenu
 * tree: separator items become separator view models and action items become nested item view
 * models, in source order. The Command property wraps the supplied command in a CommonAsyncCommand
 * that calls LaunchScreen, which runs the inner command with the current Name and logs any
 * exception. The enabled and visible flags start false, and every property setter goes through
 * RaiseAndSetIfChanged with its property name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    public class ContextMenuItemViewModel : ContextMenuItemViewModelBase
    {
        private string _name;
        private ICommand _command;
        private bool _isMenuItemEnabled = false;
        private bool _isMenuItemVisible = false;

        private List<IMenuItemViewModel> _subMenuItemViewModels;

        public ContextMenuItemViewModel(ILogger logger, string name, ICommand itemCommand, List<IMenuItem> subMenuItems)
        {
            // The list is created before anything else, so SubMenuItems is an empty list, not
            // null, when subMenuItems is null or empty.
            _subMenuItemViewModels = new List<IMenuItemViewModel>();
            if (logger == null) throw new ArgumentNullException("logger");
            Logger = logger;
            // An empty name is rejected the same way as null. itemCommand is not checked here; if
            // it is null, running Command fails inside LaunchScreen and the failure is only
            // logged.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (subMenuItems != null && subMenuItems.Count > 0)
            {
                foreach (var menuItem in subMenuItems)
                {
                    // Items that are neither separators nor action items are skipped without any
                    // log entry.
                    if (menuItem is IMenuSeparatorItem)
                    {
                        var separatorItem = new ContextMenuSeparatorItemViewModel();

                        _subMenuItemViewModels.Add(separatorItem);
                    }
                    else if (menuItem is IMenuActionItem)
                    {
                        var subMenuName = (menuItem as IMenuActionItem).GetName();
                        var itemCmd = (menuItem as IMenuActionItem).GetCommand();
                        var actionSubMenu = (menuItem as IMenuActionItem).SubMenu();

                        // Each action item recurses with the same logger, and its own SubMenu goes
                        // through this same loop, so the depth of the view model tree matches the
                        // source menu.
                        var subMenuItem = new ContextMenuItemViewModel(logger, subMenuName, itemCmd, actionSubMenu);

                        _subMenuItemViewModels.Add(subMenuItem);
                    }
                }
            }
            SubMenuItems = _subMenuItemViewModels;

            Name = name;
            // The command's parameter x is ignored, and Name is read only when the command runs,
            // so a later rename changes what the inner command receives.
            Command = new CommonAsyncCommand((x) =>
            {
                LaunchScreen(itemCommand);
            });
        }

        /// <summary>
        /// This constructor has no submenu support, so SubMenuItems stays null. Unlike the first
        /// constructor, it requires a non-null itemCommand.
        /// </summary>
        public ContextMenuItemViewModel(ILogger logger, string name, ICommand itemCommand)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (itemCommand == null) throw new ArgumentNullException("itemCommand");
            Logger = logger;
 
            Name = name;
            Command = new CommonAsyncCommand((x) =>
            {
                LaunchScreen(itemCommand);
            });
        }

        public string Name
        {
            get { return _name; }
            set { RaiseAndSetIfChanged("Name", ref _name, value); }
        }

        public ICommand Command
        {
            get { return _command; }
            set { RaiseAndSetIfChanged("Command", ref _command, value); }
        }

        public bool IsMenuItemEnabled
        {
            get => _isMenuItemEnabled;
            set => RaiseAndSetIfChanged("IsMenuItemEnabled", ref _isMenuItemEnabled, value);

        }

        public bool IsMenuItemVisible
        {
            get => _isMenuItemVisible;
            set => RaiseAndSetIfChanged("IsMenuItemVisible", ref _isMenuItemVisible, value);
        }

        public List<IMenuItemViewModel> SubMenuItems
        {
            get => _subMenuItemViewModels;
            set => RaiseAndSetIfChanged("SubMenuItems", ref _subMenuItemViewModels, value);
        }

        /// <summary>
        /// Any exception from the inner command is caught and logged at Error level under the
        /// category "ContextMenuItemViewModel", with the exception stored under "Exception", so it
        /// never reaches the async command.
        /// </summary>
        private void LaunchScreen(ICommand action)
        {
            try
            {
                action.Execute(Name);
            }
            catch (Exception e)
            {
                var logEntry = new LogEntry($"Error launching {Name}", new List<string> {"ContextMenuItemViewModel"}, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger?.Log(logEntry);
            }
        }
    }
}
