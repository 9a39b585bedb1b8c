namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Horizontal is zero and therefore the default.
    /// </summary>
    public enum OrientationEnum
    {
        Horizontal,
        Vertical
    }
}
