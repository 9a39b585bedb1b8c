/*
 * Holds the outcome of comparing left and right: an equality flag plus the view models whose
 * values differ, both fixed at construction and exposed read-only.
 */
using System.Collections.Generic;

using Velledex.DeviceUI.Compare.Interfaces;


namespace Velledex.DeviceUI.Compare.Common.Data
{
    public class CompareEqualityResult : ICompareEqualityResult
    {
        private readonly bool _isLeftEqualToRight;

        private IEnumerable<ICompareViewModel> _itemsWithDifferentValues;

        public CompareEqualityResult(
            bool isLeftEqualToRight,
            IEnumerable<ICompareViewModel> itemsWithDifferentValues)
        {
            this._isLeftEqualToRight = isLeftEqualToRight;
            // Kept as passed and not checked for null, so a lazy sequence re-runs on each
            // enumeration.
            this._itemsWithDifferentValues = itemsWithDifferentValues;
        }

        public bool IsLeftEqualToRight
        {
            get => _isLeftEqualToRight;
        }

        public IEnumerable<ICompareViewModel> ItemsWithDifferentValues
        {
            get => _itemsWithDifferentValues;
        }
    }
}
