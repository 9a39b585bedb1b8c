using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.View.Controls.PageContainer
{
    /// <summary>
    /// Interaction logic for PageContainerControl.xaml
    /// </summary>
    public partial class PageContainerControl : UserControl, INotifyPropertyChanged
    {
        #region ------------------------ Dependency Property

        PageContainerNavigationViewModel _pageVm;
        public PageContainerNavigationViewModel PageNavigationViewModel { get => _pageVm; set { _pageVm = value; OnPropertyChanged("PageNavigationViewModel"); } }

        #endregion ------------------------ Dependency Property

        #region ------------------------ Events

        /// <summary>
        /// Event for notifying a change to any bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event when a property value changes.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first keeps a subscriber that detaches on another thread from
            // causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion ------------------------ Events

        /// <summary>
        /// Initializes a new instance of the PageContainerControl class.
        /// </summary>
        public PageContainerControl()
        {
            this.InitializeComponent();
        }

        #region ------------------------ Command Handlers

        /// <summary>
        /// Move the selected Tab Item from the Overflow Menu
        /// to visible as the selected tab and close the Overflow Menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverflowItemButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The click comes from the RadioButton in the overflow template, which derives from
            // ToggleButton, so this cast holds for that template.
            var item = (ToggleButton)e.Source;

            if (item != null)
            {
                // The template's DataContext is the overflow entry, which holds the page as
                // OverflowItem.
                var pageVm = (OverflowItemViewModel)item.DataContext;
                pageVm.IsSelected = true;
                // Selecting the page in the ListBox updates SelectedPage through the binding and
                // runs the usual selection-change path.
                this.NavigationListBox.SelectedItem = pageVm.OverflowItem;
                this.OverflowContextMenuPopup.IsOpen = false;
            }
        }

        private void OverflowButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.PageNavigationViewModel != null &&
                this.PageNavigationViewModel.OverflowItems != null &&
                this.PageNavigationViewModel.OverflowItems.Any())
            {
                var selectedItem = this.NavigationListBox.SelectedItem;
                if (selectedItem != null)
                {
                    // The overflow entry whose page equals the current ListBox selection is marked
                    // checked before the popup shows, and its modified flag is copied from the
                    // page so the menu shows which pages are changed.
                    var overflowViewModel = this.PageNavigationViewModel.OverflowItems.ToList().Find(x => x.OverflowItem.Equals(selectedItem)); //Find the current selected item in overflow
                    if (overflowViewModel != null)
                    {
                        overflowViewModel.IsSelected = true;
                        if (selectedItem is IPageContainerViewModel)
                            overflowViewModel.IsModified = (selectedItem as IPageContainerViewModel).IsModified;
                    }
                }
            }
        }

        #endregion ------------------------ Command Handlers

        #region ------------------------ Event Handlers

        private void NavigationListView_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking this handled stops the horizontal stack from scrolling a clicked or focused
            // tab into view, so the tab strip does not shift when a tab is chosen.
            e.Handled = true;
        }

        /// <summary>
        /// Set the Page Container's View Model from the Data Context that was passed in from the Form Control in TabControl.
        /// Also, select the currently selected page, or the first page by default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageContainerControl_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The navigation model is built only once; a later DataContext change keeps the pages
            // of the first context. A context with no pages leaves it null so a later context can
            // still build it.
            if (this.PageNavigationViewModel == null)
            {
                var viewModel = this.DataContext as ITabControlViewModel;
                if (viewModel != null && viewModel.Pages != null)
                {
                    if (viewModel.Pages.Any())
                    {
                        // The navigation model gets its own copy of the page list rather than
                        // sharing the collection the tab view model exposes.
                        this.PageNavigationViewModel = new PageContainerNavigationViewModel(viewModel.Pages.ToList()); // To prevent cross threading... need to recreate the the lists into a new container

                        IPageContainerViewModel selectedPage = viewModel.Pages.ToList().Find(x => x.IsSelected);
                        // No page is marked as selected, so the first page becomes the default.
                        if (selectedPage == null) selectedPage = viewModel.Pages.FirstOrDefault(); //First Tab should be selected by default

                        // Setting SelectedPage drives the ListBox through its TwoWay binding,
                        // which raises SelectionChanged and so the background notification.
                        viewModel.SelectedPage = selectedPage;
                    }
                }
            }
        }

        /// <summary>
        /// On a selection changed event, we need to :
        /// 1) de-select any currently selected tabs... should only be 1, if any...
        /// 2) select the newly selected tab
        /// 3) notify the engine of the change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavigationListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControlViewModel viewModel = null;
            IPageContainerViewModel page = null;

            if (e != null)
            {
                if (e.AddedItems.Count > 0)
                {
                    // Only the first added item counts; the ListBox allows a single selection, so
                    // at most one is added.
                    page = e.AddedItems[0] as IPageContainerViewModel;
                }
            }

            if (this.PageNavigationViewModel != null)
            {
                if (this.PageNavigationViewModel.OverflowItems != null && this.PageNavigationViewModel.OverflowItems.Count > 0)
                {
                    // Clears the overflow radio state on every selection change; the overflow item
                    // for the new page is only marked again when the overflow button is next
                    // clicked.
                    foreach (var tabItem in this.PageNavigationViewModel.OverflowItems)
                    {
                        if (tabItem != null && tabItem.IsSelected) tabItem.IsSelected = false;
                    }
                }
            }

            viewModel = this.DataContext as TabControlViewModel;

            if (page != null && viewModel != null)
            {
                // The page-change notification runs on a pool thread, so
                // OnSelectedPageChangedAsync must not touch UI objects directly. StartNew with an
                // async lambda returns a Task<Task>; nothing awaits either, so a failure in the
                // notification is never observed here.
                Task
                    .Factory
                    .StartNew(async () =>
                    {
                        await viewModel.OnSelectedPageChangedAsync(page);
                    }, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Select the tab on ENTER key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // The DockPanel in the item template sits inside a generated ListBoxItem;
                    // pressing Enter selects that item, giving keyboard users the same result as a
                    // click.
                    var item = this.FindParentOfType<ListBoxItem>(sender as FrameworkElement);

                    if (item != null)
                        item.IsSelected = true;
                }
            }
            catch (Exception) { }
        }

        #endregion ------------------------ Event Handlers

        /// <summary>
        /// Find the first parent of this element of the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        private T FindParentOfType<T>(FrameworkElement element)
            where T : DependencyObject
        {
            try
            {
                while (true)
                {
                    if (element == null)
                        return default(T);

                    var parent = element.Parent;

                    // Elements created from a template have no logical parent, so the walk
                    // continues through TemplatedParent.
                    if (parent == null)
                        parent = element.TemplatedParent;

                    // The walk stops at the first ancestor of type T, or returns null when it
                    // reaches an element with neither parent.
                    if (parent is T)
                        return parent as T;

                    // A parent that is not a FrameworkElement ends the walk with a null result.
                    element = parent as FrameworkElement;
                }
            }
            catch (Exception) { /* do nothing */ }

            return default(T);
        }
    }
}
