namespace Velledex.CCS.Common.Data.Units
{
    /// <summary>
    /// Seconds is zero and therefore the default unit.
    /// </summary>
    public enum TimeValueEnum
    {
        Seconds,
        Minutes,
        Hours
    }
}
