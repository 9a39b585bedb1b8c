using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface declared when we can inform a Parameter so it can display a specified bit when handling IBitEnumeratedItemSetViewModels
    /// </summary>
    public interface IBitEnumeratedParameter
    {
        /// <summary>
        ///  Gets a value indicating the bit to display. BIT_ENUMERATED types could have multiple bits set, so Parameters can choose to display one or more bits
        /// </summary>
        int DisplayBit { get; }

        /// <summary>
        /// Indicate the Parameter implementer the bit to display
        /// </summary>
        /// <param name="bitValue">Bit value</param>
        void SetDisplayBit(uint bitValue);

        /// <summary>
        ///  Gets a value indicating the IBitEnumeratedItemSetViewModel from the Parameter
        /// </summary>
        IAttributeViewModel BitEnumeratedItemSet { get; }
    }
}
