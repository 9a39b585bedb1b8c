/*
 * Enumerates menu source types with explicit values from 1 to 16, skipping 4.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Menu source type enum
    /// </summary>
    public enum MenuSourceType
    {
        /// <summary>
        /// No member is 0, so default(MenuSourceType) matches no name.
        /// </summary>
        Eddl = 1,
        Resource = 2,
        HandHeldMenu = 3,
        NotDefined = 5,
        Op = 6,
        Block = 7,
        Self = 8,
        Device = 9,
        DTM = 10,
        Navigation = 11,
        Unmanaged = 12,
        Managed = 13,
        Default = 14,
        Menu = 15,
        FunctionalGroup = 16,
    }
}
