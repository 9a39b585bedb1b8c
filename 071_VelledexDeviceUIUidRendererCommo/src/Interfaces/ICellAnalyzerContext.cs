using System;
using System.Collections.Generic;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for CellAnalyzerContext.
    /// </summary>
    public interface ICellAnalyzerContext<T> :
        IContext, IDisposable
    {
        /// <summary>
        /// Gets and sets the ItemList Enumerator.
        /// </summary>
        IEnumerator<T> ItemListEnumerator { get; set; }

        /// <summary>
        /// Gets and sets the Master Result List.
        /// </summary>
        List<T> MasterResultList { get; set; }

        /// <summary>
        /// Gets and sets the cell item list.
        /// </summary>
        List<T> CellItemList { get; set; }
    }
}
