using System;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// Line break in the item grid that occupies no cells. Equality and hashing look only at
    /// XSpanCount and YSpanCount, so two breaks with different State, Status, read-only or
    /// layout-rule settings still compare equal.
    /// </summary>
    public class RowBreakViewModel : IRowBreak, IItemViewModel, IDisposable, ILayoutItem, IEquatable<RowBreakViewModel>
    {
        /// <summary>
        /// Gets or sets a value indicating the state of the layout slot: Normal = Displayed, Hidden = Not visible (not removed, so not participating in layout), Collapsed = Removed from layout.
        /// </summary>
        public ItemState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        private ItemState state;

        /// <summary>
        /// Gets or sets the status associated with this layout slot.
        /// </summary>
        public Status Status
        {
            get
            {
                return status;
            }
            private set
            {
                status = value;
            }
        }

        private Status status;

        /// <summary>
        /// Gets or sets a value indicating whether the particular item should be read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }

        private bool isReadOnly;

        public ViewDataSource View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
            }
        }

        private ViewDataSource view;

        /// <summary>
        /// Gets or sets a value indicating whether the particular item can only be edited with a common popup.
        ///            Used only by the parameter grid for the time being.
        /// </summary>
        public bool IsWriteAsOnePopupAllowed
        {
            get
            {
                return isWriteAsOnePopupAllowed;
            }
            set
            {
                isWriteAsOnePopupAllowed = value;
            }
        }

        private bool isWriteAsOnePopupAllowed;

        /// <summary>Gets or sets the number of columns the item spans.</summary>
        public ushort XSpanCount
        {
            get
            {
                return xSpanCount;
            }
            private set
            {
                xSpanCount = value;
            }
        }

        private ushort xSpanCount;

        /// <summary>Gets or sets the number of rows the item spans.</summary>
        public ushort YSpanCount
        {
            get
            {
                return ySpanCount;
            }
            private set
            {
                ySpanCount = value;
            }
        }

        private ushort ySpanCount;

        /// <summary>
        /// Gets or sets a rule determining whether the item should be reflown to the next column/row.
        /// </summary>
        public ILayoutRule LayoutRule
        {
            get
            {
                return layoutRule;
            }
            set
            {
                layoutRule = value;
            }
        }

        private ILayoutRule layoutRule;

        public RowBreakViewModel()
        {
            // Zero spans keep the break from taking any columns or rows. The span setters are
            // private and are set only here, so every instance keeps zero spans and any two
            // non-null breaks compare equal.
            XSpanCount = 0;
            YSpanCount = 0;
        }

        public void Dispose()
        {
            // Releases the Status reference on dispose. Status can only be assigned inside this
            // class.
            Status = null;
        }

        /// <summary>Gets or sets a value indicating whether the ViewModel is created to be used in the Bulk Edit Blade.</summary>
        public bool IsForBulkEdit
        {
            get
            {
                return isForBulkEdit;
            }
            set
            {
                isForBulkEdit = value;
            }
        }

        private bool isForBulkEdit;

        /// <summary>Determines whether the specified ViewModel is equal to the current ViewModel.</summary>
        /// <param name="rowBreakViewModel">The ViewModel to compare with the current object.</param>
        /// <returns>true if the specified ViewModel is equal to the current ViewModel;otherwise false.</returns>
        public bool Equals(RowBreakViewModel rowBreakViewModel)
        {
            // Delegates to the == operator so that Equals and == always give the same result.
            return this == rowBreakViewModel;
        }

        /// <summary>Determines whether the specified object is equal to the current ViewModel.</summary>
        /// <param name="other">The object to compare with the current ViewModel.</param>
        /// <returns>true if the specified object is equal to the current ViewModel; otherwise false.</returns>
        public override bool Equals(object other)
        {
            // A non-RowBreakViewModel argument becomes null through the "as" cast, and the
            // comparison then returns false.
            return Equals(other as RowBreakViewModel);
        }

        /// <summary>Gets the hash code.</summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Each ushort hashes to its own value, so the hash is XSpanCount XOR YSpanCount. For
            // example, spans 2 and 3 give 1, and the zero spans set in the constructor give 0. The
            // hash uses only the fields that equality compares, so equal breaks always hash alike.
            int seed = 0;
            ushort span = XSpanCount;
            int hash = seed ^ span.GetHashCode();
            // XOR is symmetric, so spans (1,2) and (2,1) collide. The == operator still tells them
            // apart.
            span = YSpanCount;
            return hash ^ span.GetHashCode();
        }

        /// <summary>Determines whether a ViewModel equals to another ViewModel.</summary>
        /// <param name="rowBreakViewModel1">The first ViewModel.</param>
        /// <param name="rowBreakViewModel2">The second ViewModel.</param>
        /// <returns>true if the specified ViewModels are equal; otherwise, false.</returns>
        public static bool operator ==(RowBreakViewModel rowBreakViewModel1, RowBreakViewModel rowBreakViewModel2)
        {
            // Also covers both arguments being null, which counts as equal.
            if (object.ReferenceEquals(rowBreakViewModel1, rowBreakViewModel2))
            {
                return true;
            }
            // The casts to object call reference comparison. Without them, this check would call
            // this operator again and recurse without end.
            if ((object)rowBreakViewModel1 == null || (object)rowBreakViewModel2 == null)
            {
                return false;
            }
            if (rowBreakViewModel1.XSpanCount != rowBreakViewModel2.XSpanCount)
            {
                return false;
            }
            return rowBreakViewModel1.YSpanCount == rowBreakViewModel2.YSpanCount;
        }

        /// <summary>Determines if a ViewModel does not equal to another ViewModel.</summary>
        /// <param name="rowBreakViewModel1">The first ViewModel.</param>
        /// <param name="rowBreakViewModel2">The second ViewModel.</param>
        /// <returns>true if the specified ViewModels are not equal; otherwise false.</returns>
        public static bool operator !=(RowBreakViewModel rowBreakViewModel1, RowBreakViewModel rowBreakViewModel2)
        {
            // Defined as the negation of == so that the two operators can never disagree.
            return !(rowBreakViewModel1 == rowBreakViewModel2);
        }
    }
}
