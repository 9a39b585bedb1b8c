/*
 * Immutable pair of a column index and a sub-row index, set once in the constructor and exposed
 * only through read-only properties.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN
{
    public class SubRowLocation : ISubRowLocation
    {
        private int column;
        private int subRow;

        public SubRowLocation(int col, int subRow)
        {
            column = col;
            this.subRow = subRow;
        }

        public int Column { get { return column; } }
        public int SubRow { get { return subRow; } }
    }
}
