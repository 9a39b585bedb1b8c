using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface required to generate any cells, if subrow idenifier present.
    /// </summary>
    public interface ICellCollectionBuilder<T> : IDisposable
    {
        /// <summary>
        /// generate cells from given raw List Items
        /// </summary>
        /// <param name="rawListItems">rawListItems raw input of the layout items</param>
        /// <returns>Generated cells mapping to ICell interface</returns>
        IEnumerable<T> GenerateCells(IEnumerable<T> rawListItems);
    }
}
