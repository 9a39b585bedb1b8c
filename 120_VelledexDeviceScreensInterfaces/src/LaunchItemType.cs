/*
 * Enumerates launchable item kinds, numbered implicitly from 0 in declared order, so Dialog is 0
 * and the default value.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Launch item Enum
    /// </summary>
    public enum LaunchItemType
    {
        Dialog,
        EditDisplay,
        Window,
        Action,
        Uip,
        UipModal,
        TableWindow,
        WriteAsOne,
        CriticalParameters,
        Other,
        Graph,
        MethodUid,
        AlertMethodUid,
        ActionMethodUid,
        UnsolActionMethodUid,
        AlertSimulation,
        MenuNew,
        MenuEdit,
        HelpScreenUid,
        UidScreen,
        DeviceScreen,
        BlockInstance,
        /// <summary>
        /// Parameter is 22; a member inserted above it shifts every later value by one.
        /// </summary>
        Parameter,
    }
}
