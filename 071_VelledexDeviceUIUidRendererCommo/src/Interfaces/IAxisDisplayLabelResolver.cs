namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for resolving human readable labels for chart axes.
    /// </summary>
    public interface IAxisDisplayLabelResolver
    {
        /// <summary>
        /// Returns the text shown as the axis caption.
        /// </summary>
        string GetLabel();
    }
}
