using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// The pages of a container shown as tabs: the layout hands it the page containers of a cell,
    /// and one page at a time is the selected one.
    /// </summary>
    public class TabControlViewModel : ItemViewModel, ITabControlViewModel
    {
        private IPageContainerViewModel selectedPage;

        public TabControlViewModel(ILogger logger)
            : base(logger)
        {
            State = ItemState.Ready;
        }

        public List<IPageContainerViewModel> Pages { get; } = new List<IPageContainerViewModel>();

        /// <summary>The page shown; selecting one marks it selected and the one before unselected.</summary>
        public IPageContainerViewModel SelectedPage
        {
            get => selectedPage;
            set
            {
                if (ReferenceEquals(selectedPage, value))
                {
                    return;
                }

                if (selectedPage != null)
                {
                    selectedPage.IsSelected = false;
                }

                selectedPage = value;
                if (selectedPage != null)
                {
                    selectedPage.IsSelected = true;
                }

                OnPropertyChanged(nameof(SelectedPage));
            }
        }

        /// <summary>
        /// Takes the page containers among the items as its pages (other items are not pages);
        /// the first page is selected when none is.
        /// </summary>
        public Task AddPagesAsync(IEnumerable<ILayoutItem> pages)
        {
            foreach (var page in pages.OfType<IPageContainerViewModel>())
            {
                if (!Pages.Contains(page))
                {
                    Pages.Add(page);
                }
            }

            if (SelectedPage == null)
            {
                SelectedPage = Pages.FirstOrDefault();
            }

            OnPropertyChanged(nameof(Pages));
            return Task.CompletedTask;
        }

        /// <summary>The tab control and each page take the new width (in columns).</summary>
        public Task UpdatePagesXSpanAsync(ushort updatedXSpan)
        {
            XSpanCount = updatedXSpan;
            foreach (var page in Pages.ToList())
            {
                page.UpdatePageXSpan(updatedXSpan);
            }

            return Task.CompletedTask;
        }

        /// <summary>The user selected another page.</summary>
        public Task OnSelectedPageChangedAsync(IPageContainerViewModel page)
        {
            if (page != null && Pages.Contains(page))
            {
                SelectedPage = page;
            }

            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Pages.Clear();
                selectedPage = null;
            }

            base.Dispose(disposing);
        }
    }
}
