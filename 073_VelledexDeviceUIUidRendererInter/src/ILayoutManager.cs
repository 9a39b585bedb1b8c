/*
 * Turns a flat sequence of items into a layout hierarchy whose root is returned asynchronously,
 * within a container of the given horizontal and vertical span.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ILayoutManager<T> : IDisposable
    {
        ushort ContainerXSpan { get; }

        ushort ContainerYSpan { get; }

        Task<ILayoutHeirarchyItem> ProcessItemsAsync(IEnumerable<T> itemViewModels);
    }
}
