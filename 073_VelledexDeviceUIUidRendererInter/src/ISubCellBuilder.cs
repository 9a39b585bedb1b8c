namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This interface is defined to for the sub cell builder.
    /// </summary>
    public interface ISubCellBuilder : IDisposable
    {
        /// <summary>
        /// This method will split the cell and will return the list of subcells.
        /// </summary>
        List<ICellViewModel> SplitCellIntoSubCell(ICellViewModel cell, bool isLastLayoutItem);
    }
}
