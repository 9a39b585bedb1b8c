namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The set holds the allowed key-value pairs, and the value holds the current choice.
    /// </summary>
    public interface IEnumeratedParameterViewModel
    {
        /// <summary>
        /// Enum set IAttributeViewModel
        /// Enum Set key-value pair.
        /// </summary>
        IAttributeViewModel EnumeratedItemSet { get; }

        /// <summary>
        /// Enum value IAttributeViewModel.
        /// Current Enumerated Value.
        /// </summary>
        IAttributeViewModel EnumeratedItemValue { get; }
    }
}
