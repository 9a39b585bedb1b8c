namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A class to encapsulate a subrow and respective column.
    /// </summary>
    public interface ISubRowLocation
    {
        /// <summary>
        /// Location of a sub row within a column.
        /// </summary>
        int Column { get; }

        int SubRow { get; }
    }
}
