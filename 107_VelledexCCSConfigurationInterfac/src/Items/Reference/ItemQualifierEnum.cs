using System;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    /// <summary>
    /// Specify the allowable attribute handling type.
    /// </summary>
    [Flags]
    public enum ItemQualifierEnum
    {
        /// <summary>
        /// Item is not defined.
        /// </summary>
        NotDefined = 0,

        /// <summary>
        /// Specify the item shall be declared read only.
        /// </summary>
        ReadOnlyItem = 1,

        /// <summary>
        /// Specify the item display value information is presented to the user.
        /// </summary>
        DisplayValueItem = 2,

        /// <summary>
        /// Specify the item is considered an on-line only editable.
        /// </summary>
        ReviewItem = 4,

        /// <summary>
        /// Specify the item not to display it's label.
        /// </summary>
        NoLabelItem = 8,

        /// <summary>
        /// Specify the item not to display it's units.
        /// </summary>
        NoUnitItem = 16,

        /// <summary>
        /// Specify the item is displayed in the context of the containing menu item.
        /// </summary>
        InlineItem = 32,

        /// <summary>
        /// Specify the item is potentially a hidden item.
        /// </summary>
        HiddenItem = 64,
        IQ_AUTOWRITE_MASTER = 128,
        IQ_AUTOWRITE_ON_DCON = 256,
        IQ_AUTOWRITE_ON_DELETE = 512,
        IQ_AUTOWRITE_ON_EDIT = 1024,
        IQ_AUTOWRITE_ON_INSERT = 2048,

        // Other spellings of the members above.
        IQ_READ_ONLY = ReadOnlyItem,
        IQ_HIDDEN = HiddenItem,
    }
}
