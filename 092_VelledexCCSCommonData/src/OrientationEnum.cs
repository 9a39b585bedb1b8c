namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Horizontal is zero and therefore the default.
    /// </summary>
    public enum OrientationEnum
    {
        Horizontal,
        Vertical,

        // Other spellings of the members above.
        WrapperHorizontal = Horizontal,
        WrapperVertical = Vertical,
    }
}
