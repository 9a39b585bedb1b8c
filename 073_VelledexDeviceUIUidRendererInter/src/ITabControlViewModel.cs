/*
 * A tab control item that is also a layout item: pages are added asynchronously from layout items,
 * their horizontal span is updated together, and one page is selected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface ITabControlViewModel : IItemViewModel, ILayoutItem
    {
        Task AddPagesAsync(IEnumerable<ILayoutItem> pages);

        Task UpdatePagesXSpanAsync(ushort updatedXSpan);

        List<IPageContainerViewModel> Pages { get; }

        IPageContainerViewModel SelectedPage { get; set; }
    }
}
