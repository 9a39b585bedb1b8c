/*
 * Arranges a sequence of items, exposes the resulting row count, and accepts a new horizontal span
 * for the tab control container.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System;
    using System.Collections.Generic;

    public interface ILayoutFormatter<T> : IDisposable
    {
        ushort FinalRowCount { get; }
        void UpdateTabControlXSpan(ushort containerXSpan);

        IEnumerable<T> DoLayout(IEnumerable<T> itemViewModels);
    }
}
