namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Menu Item
    /// </summary>
    public interface ITopLevelMenuItem
    {
        /// <summary>
        /// Gets the label.text to be dispalyed in the menu item
        /// /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; }

        /// <summary>
        /// Gets the help.
        /// </summary>
        /// <value>
        /// The help.
        /// </value>
        string Help { get; }

        /// <summary>
        /// Gets the browse path.
        /// </summary>
        /// <value>
        /// The browse path.
        /// </value>
        string BrowsePath { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        DeviceMenu Name { get; }
    }
}
