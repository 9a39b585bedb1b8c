using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for CellAnalyzerFiniteStateMachine.
    /// </summary>
    public interface ICellAnalyzerFiniteStateMachine<T> :
        IFiniteStateMachine, IDisposable
    {
        /// <summary>
        /// Processes item to cell.
        /// </summary>
        /// <param name="items">The cell item.</param>
        /// <returns>The updated cell item.</returns>
        IEnumerable<T> ProcessItemsIntoCells(IEnumerable<T> items);
    }
}
