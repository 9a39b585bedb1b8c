/*
 * Creates IActionResponseObject instances from a BaseActionSpecifier through three overloads. One
 * takes the specifier alone, one adds a callback object, and one adds a send command and an action
 * item factory.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System.Windows.Input;

    using Velledex.CCS.Client.Interfaces.Specifiers;

    public interface IActionResponseObjectFactory
    {
        IActionResponseObject CreateActionResponseObject(
            BaseActionSpecifier actionSpecifier
        );

        IActionResponseObject CreateActionResponseObject(
            BaseActionSpecifier actionSpecifier,
            IActionResponseObjectCallBack actionResponseObjectCallBack
        );

        IActionResponseObject CreateActionResponseObject(
            BaseActionSpecifier actionSpecifier
            , ICommand sendCommand
            , IActionItemFactory actionItemFactory
        );
    }
}
