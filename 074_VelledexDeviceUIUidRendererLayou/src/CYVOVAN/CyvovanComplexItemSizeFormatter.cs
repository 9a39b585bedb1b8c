/*
 * Maps each of eight size levels to a fixed column and row span. The table is filled once in the
 * constructor and then read by GetSize. Widths grow by at most one column per step, while heights
 * grow by one or two rows.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN
{
    public class CyvovanComplexItemSizeFormatter : ISizeFormatter<ushort, ushort, HeightAndWidthEnum>
    {
        /// <summary>
        /// Read-only table filled once at construction; Add throws on a repeated key, so each size
        /// appears once.
        /// </summary>
        private readonly Dictionary<HeightAndWidthEnum, Tuple<ushort, ushort>> _itemSizes = new Dictionary<HeightAndWidthEnum, Tuple<ushort, ushort>>();

        public CyvovanComplexItemSizeFormatter()
        {
            // Tuple order is (X span, Y span), as ISizeFormatter gives it: XxLarge is 5 columns wide
            // and 13 rows high.
            _itemSizes.Add(HeightAndWidthEnum.XxxSmall, new Tuple<ushort, ushort>(1, 1));
            _itemSizes.Add(HeightAndWidthEnum.XxSmall, new Tuple<ushort, ushort>(1, 3));
            _itemSizes.Add(HeightAndWidthEnum.XSmall, new Tuple<ushort, ushort>(1, 5));
            _itemSizes.Add(HeightAndWidthEnum.Small, new Tuple<ushort, ushort>(2, 7));
            _itemSizes.Add(HeightAndWidthEnum.Medium, new Tuple<ushort, ushort>(3, 8));
            _itemSizes.Add(HeightAndWidthEnum.Large, new Tuple<ushort, ushort>(4, 9));
            _itemSizes.Add(HeightAndWidthEnum.XLarge, new Tuple<ushort, ushort>(5, 11));
            // XxLarge keeps XLarge's width of 5 and only gains two rows.
            _itemSizes.Add(HeightAndWidthEnum.XxLarge, new Tuple<ushort, ushort>(5, 13));
        }

        public Tuple<ushort, ushort> GetSize(HeightAndWidthEnum size)
        {
            // The indexer throws KeyNotFoundException for any enum value not added above.
            return _itemSizes[size];
        }
    }
}
