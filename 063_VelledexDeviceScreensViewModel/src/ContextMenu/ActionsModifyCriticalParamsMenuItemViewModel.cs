/*
 * Context menu item that takes its enabled state from the command's CanExecute(null) once, at
 * construction, and whose visibility follows navigation. It subscribes to navigation selection
 * changes and hides itself while DeviceMenu.DeviceExplorer is the current location, showing again
 * for any other location.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    internal class ActionsModifyCriticalParamsMenuItemViewModel : ContextMenuItemViewModel
    {
        /// <summary>
        /// Lets only one navigation handler at a time update visibility.
        /// </summary>
        private readonly object m_lockObject = new object();     
        private string m_displayName;
        private ICommand m_action;
        private ObservableCollection<IMenuItemViewModel> m_subMenuActions;

        public ActionsModifyCriticalParamsMenuItemViewModel(ILogger logger, string displayName, ICommand command, IEventAggregator eventAggregator)
            : base(logger, displayName, command)
        {
            this.DisplayName = displayName;
            this.Action = command;
            // Evaluated once. Later changes in the command's CanExecute result do not update this
            // flag.
            IsMenuItemEnabled = command.CanExecute(null);
            this.Command = command;
            IsMenuItemVisible = true;
            eventAggregator.GetEvent<NavigationSelectionChangedEvent>().Subscribe(HandleNavigationSelectionChange);
        }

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

        private void HandleNavigationSelectionChange(DeviceMenu currentLocation)
        {
            lock (m_lockObject)
            {
                // Visible for every location except DeviceMenu.DeviceExplorer.
                IsMenuItemVisible = !(currentLocation == DeviceMenu.DeviceExplorer);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This class never fills it, so it stays null unless a caller sets it.
        /// </summary>
        public ObservableCollection<IMenuItemViewModel> SubMenuActions
        {
            get { return m_subMenuActions; }
            set { m_subMenuActions = value; }
        }
    }
}
