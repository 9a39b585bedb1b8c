/*
 * Builds a context menu item, and recursively its whole submenu tree, that runs a user action
 * through host services when clicked. The constructor wraps the supplied command in an async
 * command, so a click reaches the public Execute. That method asks the original command whether it
 * can run with the item's enabled flag and, if so, starts the stored action with
 * BeginInvokeActions. Completion comes back on HandleActionCompleted, which ends the invocation
 * and logs an unsuccessful status. Dispose drops the command and empties the submenu collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    /// <summary>
    /// View Model for a menu item in the context menu
    /// </summary>
    public class ActionsMethodContextMenuItemViewModel : ContextMenuItemViewModelBase, IMethodMenuItemViewModel, IActionStateNotification
    {
        /// <summary>
        /// Passed unchanged to every child item built in the constructor, together with the error
        /// handler below.
        /// </summary>
        readonly Velledex.CCS.Common.Logging.Interfaces.ILogger m_logger;
        readonly IDeviceScreenErrorHandler m_errorHandler;

        private List<Velledex.DeviceScreens.Interfaces.IMenuMethodItem> m_subMenu;
        private IRendererBehavior m_rendererBehavior;
        private string m_displayName;
        /// <summary>
        /// Holds the wrapping CommonAsyncCommand, not the command passed to the constructor.
        /// </summary>
        private ICommand m_action;
        private bool m_isMenuItemEnabled;
        /// <summary>
        /// Child view models built from m_subMenu; set to null by Dispose.
        /// </summary>
        private ObservableCollection<IMenuItemViewModel> m_subMenuActions;
        private IHostServices m_actionHostServices;
        private IAction m_userAction;

        public string DisplayName
        {
            get { return m_displayName; }
            set { RaiseAndSetIfChanged(ref m_displayName, value); }
        }

        public ICommand Action
        {
            get { return m_action; }
            set { RaiseAndSetIfChanged(ref m_action, value); }
        }

        public ObservableCollection<IMenuItemViewModel> SubMenuActions
        {
            get { return m_subMenuActions; }
            set { RaiseAndSetIfChanged(ref m_subMenuActions, value); }
        }

        public IHostServices ActionHostServices
        {
            get { return m_actionHostServices; }
            set { m_actionHostServices = value; }
        }

        public IAction UserAction
        {
            get { return m_userAction; }
            set { m_userAction = value; }
        }

        public bool IsMenuItemEnabled
        {
            get { return m_isMenuItemEnabled; }

            set { RaiseAndSetIfChanged(ref m_isMenuItemEnabled, value); }
        }

        public ActionsMethodContextMenuItemViewModel(
            string name,
            ICommand command,
            List<IMenuMethodItem> subMenu,
            IAction userAction,
            IRendererBehavior rendererBehavior,
            bool isEnabled,
            IHostServices actionHostServices,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler)
        {
            // Only command is checked here. A null subMenu fails at the foreach below, and a
            // sub-item that returns a null command throws this same exception from the nested
            // constructor.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            m_displayName = name;
            // A click runs the public Execute with the original command, so that command only
            // gates the call through CanExecute; its own Execute is not invoked here.
            m_action = new CommonAsyncCommand(p => Execute(command));
            m_isMenuItemEnabled = isEnabled;
            IsMenuItemEnabled = m_isMenuItemEnabled;
            m_userAction = userAction;
            m_actionHostServices = actionHostServices;
            this.m_logger = logger;
            this.m_errorHandler = errorHandler;
            m_subMenu = subMenu;
            m_rendererBehavior = rendererBehavior;

            m_subMenuActions = new ObservableCollection<IMenuItemViewModel>();
            // Each item becomes a nested view model of this same type, whose constructor repeats
            // this loop, so the whole tree is built up front. For example, two items with three
            // children each give two entries here and six below them.
            foreach (IMenuMethodItem item in m_subMenu)
            {
                string subName = item.GetName();
                ICommand subCommand = item.GetCommand();
                List<Velledex.DeviceScreens.Interfaces.IMenuMethodItem> subMenuItems = item.SubMenu();
                IAction subUserAction = item.GetAction();
                // Children take the parent's current enabled flag, renderer behavior and host
                // services rather than values of their own.
                ActionsMethodContextMenuItemViewModel mItem = new ActionsMethodContextMenuItemViewModel(
                       subName,
                       subCommand,
                       subMenuItems,
                       subUserAction,
                       this.m_rendererBehavior,
                       IsMenuItemEnabled,
                       m_actionHostServices,
                       m_logger,
                       this.m_errorHandler);
                m_subMenuActions.Add(mItem);
            }
        }

        /// <summary>
        /// Wraps the single stored action in a one-element list and starts it asynchronously. This
        /// item is passed as the state notification target and HandleActionCompleted as the
        /// callback. The parameter only decides whether anything runs. Failures to start are logged
        /// but not sent to the error handler.
        /// </summary>
        private void Execute(IAction action)
        {
            try
            {
                if (action != null)
                {
                    List<IAction> actionList = new List<IAction>();
                    actionList.Add(m_userAction);
                    UserInvokeActionSpecifier userInvoke = new UserInvokeActionSpecifier(this.DisplayName, actionList, this, m_rendererBehavior);
                    m_actionHostServices.BeginInvokeActions(userInvoke, HandleActionCompleted, null);
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(new LogEntry(
                    string.Format("Failed to invoke action. Exception: {0}", ex),
                    TraceEventType.Error));
            }
        }

        /// <summary>
        /// Runs when the host finishes. EndInvokeActions is called with the same async result to
        /// obtain the final Status. An unsuccessful status is logged at Information level only,
        /// while an exception from ending the call is logged as an error.
        /// </summary>
        private void HandleActionCompleted(IAsyncResult ar)
        {
            try
            {
                Status endStatus = m_actionHostServices.EndInvokeActions(ar);

                if (!endStatus.IsSuccessful)
                {
                    m_logger.Log(new LogEntry(
                       string.Format("Failed to invoke User Action. StatusData: {0}", endStatus.StatusData),
                       TraceEventType.Information));
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(new LogEntry(
                   string.Format("Failed to call EndInvokeActions for User Action. Exception: {0}", ex),
                   TraceEventType.Error));
            }
        }

        public void Execute(ICommand command)
        {
            try
            {
                // The enabled flag is passed as the CanExecute parameter, so the command decides
                // whether a disabled item may still run.
                if (command.CanExecute(IsMenuItemEnabled))
                {
                    Execute(m_userAction);
                }

            }
            catch (Exception ex)
            {
                // Errors raised here are logged when a logger exists, then reported to the error
                // handler as user-visible with a Retry disposition.
                LogEntry le = new LogEntry("Error launching " + this.DisplayName, new List<string>() { "DeviceScreenMenuActionItemViewModel" }, TraceEventType.Error);
                le.ExtendedProperties.Add("Exception", ex);
                m_logger?.Log(le);
                this.m_errorHandler?.HandleError(
                    "DeviceScreenMenuActionItemViewModel",
                    "Execute",
                    "Error launching " + this.DisplayName,
                    ex,
                    ErrorDisposition.Retry,
                    null,
                    ErrorDisplayType.UserVisible);
            }
        }

        #region IActionStateNotification implementation

        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        #endregion IActionStateNotification implementation

        public void Dispose()
        {
            Action = null;

            // Clearing empties the children collection without disposing the child items. A second
            // Dispose call skips this block because the field is then null.
            if (m_subMenuActions != null)
            {
                m_subMenuActions.Clear();
                m_subMenuActions = null;
            }
        }
    }
}
