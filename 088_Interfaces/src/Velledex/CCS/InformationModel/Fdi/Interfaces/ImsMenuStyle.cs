namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// A simple enumeration to define the presentation style of an IMS menu.
    /// </summary>
    public enum ImsMenuStyle
    {
        /// <summary>
        /// indicates the menu is presented as a Dialog window
        /// </summary>
        Dialog,
        /// <summary>
        /// Indicates the menu is presented as a grouping of fields instead of a tabbed or window
        /// placement
        /// </summary>
        Group,
        /// <summary>
        /// Indicates the menu is presented as a secondary menu within a window
        /// </summary>
        Menu,
        /// <summary>
        /// An undefined/NA/null value
        /// </summary>
        NotDefined,
        /// <summary>
        /// Indicates the menu is presented as a tabbed page
        /// </summary>
        Page,
        /// <summary>
        /// Indicates the menu is presented as a Table of parameters
        /// </summary>
        Table,
        /// <summary>
        /// Indiates the menu is presented as a sub-window - like a stacked window
        /// </summary>
        Window
    }
}
