using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Holds the properties of a cell as defined by property 'markup_cell'
    /// </summary>
    public interface ICellViewModel: IItemViewModel, ILayoutItem
    {
        /// <summary>
        /// Gets and Sets the row number represented by markup_cell: CellRow
        /// </summary>
        UInt16 Row { get; set; }

        /// <summary>
        /// Gets and Sets the column number represented by markup_cell : CellColumn
        /// </summary>
        UInt16 Column { get; set; }
        
        /// <summary>
        /// Flag to indicate whether the cell is a sub cell etc.
        /// </summary>
        Boolean IsASubCell { get; }

        /// <summary>
        /// Margin for the cell
        /// Internal Margin for cell same for top, bottom, left and right
        /// </summary>
        Double Margin { get; }

        /// <summary>
        /// Gutter for the cell
        /// Internal Gutter for cell same for top, bottom, left and right
        /// </summary>
        Double Gutter { get; }
        /// <summary>
        /// Nullable cell number to hold index of element in containerViewModel's ItemList, which
        /// basically indicates child for the given cell. Required for back navigation to remove child stored
        /// in the map.
        /// </summary>
        UInt16? SubCellNumber { get; set; }
        /// <summary>
        /// Nullable subRowLocation object to check which bar to render
        /// </summary>
        ISubRowLocation SubRowLocation { get; set; }

        /// <summary>
        /// These are the layout items shown inside the cell. They are replaced through
        /// UpdateCellFieldContent.
        /// </summary>
        List<ILayoutItem> FieldItemsList { get; }

        /// <summary>
        /// To update fields with the List<ILayoutItem>
        /// </summary>
        /// <param name="fieldList"></param>
        void UpdateCellFieldContent(List<ILayoutItem> fieldList);

        /// <summary>
        /// to update fields with tabControl having List<ILayoutItem>
        /// </summary>
        /// <param name="tabControl"></param>
        void UpdateCellFieldContent(ITabControlViewModel tabControl);
    }
}
