namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Container Item Comparer Specifier object
    /// </summary>
    public class ContainerItemComparerSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerItemComparerSpecifier" /> class.
        /// </summary>
        /// <param name="compareItemList">Comparing Item List.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public ContainerItemComparerSpecifier(IEnumerable<ICompareViewModel> compareItemList)
        {
            // A null list is rejected, but an empty sequence is accepted, and so are null items
            // inside it.
            if (compareItemList == null)
            {
                throw new ArgumentNullException(nameof(compareItemList));
            }

            // The sequence is kept as given, not copied or enumerated. A lazy query runs again
            // each time CompareItemList is enumerated.
            this.CompareItemList = compareItemList;
        }

        /// <summary>
        /// Gets Comparing Item List.
        /// </summary>
        /// <value>List of ICompareViewModel </value>
        public IEnumerable<ICompareViewModel> CompareItemList { get; private set; }
    }
}
