/*
 * Enumerates layout styles with implicit values from 0, so NotDefined is 0 and is what an
 * unassigned LayoutStyle holds.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Provides a list of layout styles.
    /// </summary>
    public enum LayoutStyle
    {
        NotDefined,
        Default,
        Cyvovan,
        CyvovanWithNoRowbreaksAfterNonInlineImage,
        NonEddl,
        Table,
        WriteAsOne,
        CriticalParameters,
        Compare,
        BulkEdit,
        TabStyle,
        TileStyle,
        ListStyle,
        Navigation,
        Unmanaged,
        Managed,
        Classic,
        Ribbon,
        OverPress,
        Scroll,
        WizardStyle,
        Classic_Stretch,
        Automatic,
        /// <summary>
        /// Menu is 23; new members added after it leave all earlier values unchanged.
        /// </summary>
        Menu,
    }
}
