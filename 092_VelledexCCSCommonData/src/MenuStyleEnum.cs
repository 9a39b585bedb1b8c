/*
 * Menu styles valued by position, from Window at 0 to WrapperMenuStylePerspective at 10.
 */
namespace Velledex.CCS.Common.Data
{
    public enum MenuStyleEnum
    {
        Window,
        Dialog,
        Page,
        Group,
        Menu,
        Table,
        NotDefined,
        WrapperMenuStyleAppltn,
        WrapperMenuStyleView,
        WrapperMenuStyleList,
        WrapperMenuStylePerspective,

        // Other spellings of the members above.
        WrapperMenuStyleNone = NotDefined,
        /// <summary>
        /// These aliases share values with other members, so ToString on such a value may return
        /// either name.
        /// </summary>
        WrapperMenuStyleWindow = Window,
        WrapperMenuStyleMenuTable = Table,
    }
}
