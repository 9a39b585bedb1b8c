namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Wrapper Equivalent of Tokamak's FDI_MENU_STYLE flags.
    /// Defines the menu styles.
    /// </summary>
    public enum WrapperMenuStyleEnumerations
    {
        /// <summary>
        /// Members take implicit values 0 to 6 in declaration order; inserting or reordering shifts
        /// every later value seen across the boundary.
        /// </summary>
        FDI_WINDOW,
        FDI_DIALOG,
        FDI_PAGE,
        FDI_GROUP,
        FDI_MENU,
        FDI_TABLE,
        FDI_NO_STYLE,
        WrapperMenuStyleAppltn,
        WrapperMenuStyleView,
        WrapperMenuStyleList,
        WrapperMenuStylePerspective,

        // Other spellings of the members above.
        WrapperMenuStyleNone = FDI_NO_STYLE,
        WrapperMenuStyleWindow = FDI_WINDOW,
        WrapperMenuStyleMenuTable = FDI_TABLE,
    }
}
