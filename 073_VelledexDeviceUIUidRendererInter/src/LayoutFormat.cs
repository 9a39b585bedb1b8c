/*
 * Layout formats a renderer can be bootstrapped with; NotDefined is fixed at 0 and later members
 * count up from 1, so reordering them changes their stored values.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum LayoutFormat : int
    {
        NotDefined = 0,
        Default,
        Cyvovan,
        CyvovanWithNoRowbreaksAfterNonInlineImage,
        NonEddl,
        Table,
        WriteAsOne,
        Compare,
        BulkEdit,
        CriticalParameters,
        Classic,
        Ribbon,
        OverPress,
        Scroll,
        Tabs,
        Menu,
        Wizard,
        Classic_Stretch,
        Flat,
        TouchUid,
        TextUid
    }
}
