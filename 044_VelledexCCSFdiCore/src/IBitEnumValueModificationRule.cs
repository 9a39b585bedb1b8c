using System;

namespace Velledex.CCS.Fdi.Core
{
    /**
     * This iterface define a common extension point (business rule) for setting some data sources to converting bit-enum inpout value to unsigned
     * by 2 raised to the power of position of the bit in the value.
     */
    public interface IBitEnumValueModificationRule
    {
        /**
         * This is a marker that tells the data source which view type it supports.
         */
        Type SupportedViewType { get; }
        /**
         * Determines if the data source should attempt to modify value otherwise set by a Unit Admin.
         */
        bool ShouldTryModifyingInputValue { get; }
    }
}
