/*
 * Keeps the page view models that overflow the navigation panel as a bindable collection. The
 * constructor wraps each page in an OverflowItemViewModel once and stores the wrappers in
 * CopyOfPageList. UpdateList rebuilds OverflowItems from those stored wrappers, matching each page
 * it receives by OverflowItem equality. A null or empty constructor list leaves CopyOfPageList
 * null, so every later lookup finds nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Implementations;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;


namespace Velledex.DeviceUI.UidRenderer.View.Controls.PageContainer
{
    public class PageContainerNavigationViewModel : BaseViewModel
    {
        private ObservableCollection<OverflowItemViewModel> _overflowItems;
        private List<OverflowItemViewModel> copyOfPageList;

        #region Constructor

        public PageContainerNavigationViewModel(List<IPageContainerViewModel> list)
        {
            if (list != null )
            {
                if ( list.Count()>0)
                {
                    CopyOfPageList = new List<OverflowItemViewModel>();
                    list.ToList().ForEach(d =>
                    {
                        var navViewModel = new OverflowItemViewModel(d);
                        CopyOfPageList.Add(navViewModel);
                    });
                }
            }

            // Created even when no pages were given, so UpdateList can always clear and add to it.
            _overflowItems = new ObservableCollection<OverflowItemViewModel>();
        }

        #endregion

        #region Public Properities

        public ObservableCollection<OverflowItemViewModel> OverflowItems
        {
            get => _overflowItems;
            set => RaiseAndSetIfChanged(nameof(OverflowItems), ref _overflowItems, value);
        }

        public List<OverflowItemViewModel> CopyOfPageList
        {
            get => copyOfPageList;
            set => copyOfPageList = value;
        }

        #endregion

        #region task

        /// <summary>
        ///     Update the list
        /// </summary>
        /// <param name="list"></param>
        public void UpdateList(IEnumerable<IPageContainerViewModel> list)
        {
            var listtoArray = list as IPageContainerViewModel[] ?? list.ToArray();
            //check for contents
            if (listtoArray != null && listtoArray.Any())
            {
                // Cleared before refilling, so the collection holds the current overflow in the
                // order received, not an accumulation of past passes.
                OverflowItems.Clear();
                list.ToList().ForEach(FindIndex);
            }
            else
            {
                OverflowItems.Clear();
            }
        }

        /// <summary>
        ///     Adds the overflow item that belongs to the page view model
        /// </summary>
        /// <param name="viewModel"></param>
        private void FindIndex(IPageContainerViewModel viewModel)
        {
            // Find returns the first wrapper whose page equals the given one. A page that was not
            // in the constructor list has no wrapper and is skipped.
            var UIelement = CopyOfPageList?.Find(_ => _.OverflowItem.Equals(viewModel));
            if (UIelement != null)
            {
                OverflowItems.Add(UIelement);
            }
        }

        #endregion
    }
}
