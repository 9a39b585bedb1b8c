namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Enum representing the type of UIDs; one for each type of sub-UID.
    /// </summary>
    public enum UidType
    {
        /// <summary>
        /// Page UID
        /// </summary>
        Page,

        /// <summary>
        /// Dialog UID
        /// </summary>
        Dialog,

        /// <summary>
        /// Window UID
        /// </summary>
        Window,

        /// <summary>
        /// Menu UID
        /// </summary>
        Menu,

        /// <summary>
        /// Group UID
        /// </summary>
        Group,

        /// <summary>
        /// Table UID
        /// </summary>
        Table,

        /// <summary>
        /// WriteAsOne UID
        /// </summary>
        WriteAsOne,

        /// <summary>
        /// Chart UID
        /// </summary>
        Chart,

        /// <summary>
        /// Grid UID
        /// </summary>
        Grid,

        /// <summary>
        /// EDIT_DISPLAY UID
        /// </summary>
        EditDisplay,

        /// <summary>
        /// Graph UID
        /// </summary>
        Graph
    }
}
