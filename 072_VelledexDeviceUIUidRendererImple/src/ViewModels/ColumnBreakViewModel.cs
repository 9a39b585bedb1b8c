using Velledex.Utilities.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Common.Status;
using System;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// This class represents the ViewModel of the ColumnBreak. It is a 
    /// ILayoutItem, because LayoutRules can be used on it.
    /// </summary>
    public class ColumnBreakViewModel : IColumnBreak, IEquatable<ColumnBreakViewModel>
    {
        #region Public Properties

        /// <summary>
        /// Property <c>State</c> is retrieved during execution of 
        /// SetupExpertLayoutRules method. The behavior of layoutor is
        /// dependent upon if State is being retrieved or assigned.
        /// Reserved Property to use in future.
        /// </summary>
        public ItemState State { get; set; }

        /// <summary>
        /// Figure out the status of the item. This appears to be so that
        /// the template for a Lcd can have a different NA background.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// If true, this should be a read-only item, only showing
        /// the item's value.
        /// </summary>
        public bool IsReadOnly { get; set; }
        
        /// <summary>
        /// A 'view' of data containing the values the LCD
        /// should display.
        /// </summary>
        public ViewDataSource View { get; set; }
        
        /// <summary>
        /// If true, the user is allowed to edit more than one value at a time.
        /// This will only be possible if two or more linked Editable items exist.
        /// </summary>
        public bool IsWriteAsOnePopupAllowed { get; set; }

        /// <summary>
        /// Describe how many columns this item will occupy in the UID.
        /// </summary>
        public ushort XSpanCount { get; private set; }

        /// <summary>
        /// Describe how many rows this item will occupy in the UID.
        /// </summary>
        public ushort YSpanCount { get; private set; }

        /// <summary>
        /// Reference to the layout rule for the item
        /// </summary>
        public ILayoutRule LayoutRule { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the item is used for bulk edit
        /// </summary>
        public bool IsForBulkEdit { get; set; }

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Releases the status held by the item.</summary>
        public void Dispose()
        {            
            // Only Status is released; calling this more than once just clears it again.
            Status = null;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="rowBreakViewModel"></param>
        /// <returns></returns>
        public bool Equals(ColumnBreakViewModel rowBreakViewModel)
        {
            // Delegates to the == operator so that both ways of comparing share one rule.
            return this == rowBreakViewModel;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(object other)
        {
            // The as cast yields null for any object that is not a ColumnBreakViewModel, so
            // comparing with another type or with null returns false.
            return Equals(other as ColumnBreakViewModel);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashing on the same two spans keeps equal breaks in the same hash bucket. XOR is
            // order-blind, so spans of 2 by 3 and 3 by 2 both hash to 1 and collide, though they
            // are unequal.
            return XSpanCount.GetHashCode() ^ YSpanCount.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="columnBreakViewModel1"></param>
        /// <param name="columnBreakViewModel2"></param>
        /// <returns>True if the two models are the same, else returns false.</returns>
        public static bool operator ==(ColumnBreakViewModel columnBreakViewModel1, ColumnBreakViewModel columnBreakViewModel2)
        {
            // This also covers both sides being null, so two nulls count as equal, while a single
            // null side falls through to the check below.
            if (ReferenceEquals(columnBreakViewModel1, columnBreakViewModel2))
            {
                return true;
            }

            // The casts to object are needed so the null checks compare references; without them
            // this line would call this operator again and recurse without end.
            if ((object)columnBreakViewModel1 == null || (object)columnBreakViewModel2 == null)
            {
                return false;
            }

            // Two breaks are equal only when both span counts match. No other property, such as
            // State, View or LayoutRule, takes part.
            return (columnBreakViewModel1.XSpanCount == columnBreakViewModel2.XSpanCount) &&
                 (columnBreakViewModel1.YSpanCount == columnBreakViewModel2.YSpanCount);

        }

        /// <summary>
        /// Indicates whether the current object is not equal to another object of the same type.
        /// </summary>
        /// <param name="columnBreakViewModel1"></param>
        /// <param name="columnBreakViewModel2"></param>
        /// <returns></returns>
        public static bool operator !=(ColumnBreakViewModel columnBreakViewModel1, ColumnBreakViewModel columnBreakViewModel2)
        {
            // Defined as the negation of == so the two operators can never disagree.
            return !(columnBreakViewModel1 == columnBreakViewModel2);
        }

        #endregion Public methods
    }
}
