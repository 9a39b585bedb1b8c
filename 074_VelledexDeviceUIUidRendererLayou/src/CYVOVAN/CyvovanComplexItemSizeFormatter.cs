using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN
{
    /// <summary>
    /// Maps each named size category to a fixed height-by-width pair in cells.
    /// </summary>
    public class CyvovanComplexItemSizeFormatter : ISizeFormatter<ushort, ushort, HeightAndWidthEnum>
    {
        private readonly Dictionary<HeightAndWidthEnum, Tuple<ushort, ushort>> _itemSizes = new Dictionary<HeightAndWidthEnum, Tuple<ushort, ushort>>();

        public CyvovanComplexItemSizeFormatter()
        {
            // Tuple order is (height, width): FiveByThirteen gives 5 rows and 13 columns.
            _itemSizes.Add(HeightAndWidthEnum.OneByOne, new Tuple<ushort, ushort>(1, 1));
            _itemSizes.Add(HeightAndWidthEnum.OneByThree, new Tuple<ushort, ushort>(1, 3));
            _itemSizes.Add(HeightAndWidthEnum.OneByFive, new Tuple<ushort, ushort>(1, 5));
            _itemSizes.Add(HeightAndWidthEnum.TwoBySeven, new Tuple<ushort, ushort>(2, 7));
            _itemSizes.Add(HeightAndWidthEnum.ThreeByEight, new Tuple<ushort, ushort>(3, 8));
            _itemSizes.Add(HeightAndWidthEnum.FourByNine, new Tuple<ushort, ushort>(4, 9));
            _itemSizes.Add(HeightAndWidthEnum.FiveByEleven, new Tuple<ushort, ushort>(5, 11));
            _itemSizes.Add(HeightAndWidthEnum.FiveByThirteen, new Tuple<ushort, ushort>(5, 13));
        }

        /// <summary>
        /// A category with no entry in the table throws KeyNotFoundException rather than falling
        /// back to a default size.
        /// </summary>
        public Tuple<ushort, ushort> GetSize(HeightAndWidthEnum size)
        {
            return _itemSizes[size];
        }
    }
}
