namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Used for filtering BIT_ENUMERATED item sets
    /// </summary>
    public interface IBitEnumeratedItemSetAttributeViewModelFilter
    {
        /// <summary>
        /// Set filter, when a parameter is already set with a BIT_ENUMERATED item set
        /// </summary>
        /// <param name="bitValueToDisplay">The bit value to display</param>
        void SetFilterDisplayBit(uint bitValueToDisplay);
    }
}
