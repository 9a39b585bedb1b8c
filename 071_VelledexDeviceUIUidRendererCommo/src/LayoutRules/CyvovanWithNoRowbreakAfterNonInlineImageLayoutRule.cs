namespace Velledex.DeviceUI.UidRenderer.Common.LayoutRules
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines the <see cref="CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule" />.
    /// </summary>
    public class CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule : CyvovanLayoutRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule"/> class.
        /// </summary>
        public CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule()
        {
            // The base constructor runs first and sets ColumnBased and the row break. This
            // constructor then overrides only those two settings and inherits everything else.
            this.LayoutFormatRule = LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage;
            this.RowbreakOnNonInlineImages = false;
        }
    }
}
