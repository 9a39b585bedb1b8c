namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Menu source type enum
    /// </summary>
    public enum MenuSourceType
    {
        /// <summary>
        /// Values are explicit, so stored numbers stay stable; four is unused and NotDefined is
        /// five.
        /// </summary>
        Eddl = 1,
        Resource = 2,
        HandHeldMenu = 3,
        NotDefined = 5
    }
}
