namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This interface is defined for the time based parameter.
    /// </summary>
    public interface ITimeParameterViewModel : IParameterViewModel
    {
        /// <summary>
        /// Format, range and unit attributes for a time value; the masks are derived for display
        /// and editing.
        /// </summary>
        IAttributeViewModel DisplayFormat { get; set; }

        IAttributeViewModel EditFormat { get; set; }

        IAttributeViewModel ListOfRanges { get; set; }

        IAttributeViewModel Units { get; set; }

        string DisplayMaskFormat { get; }

        string EditMaskFormat { get; }
    }
}
