namespace Velledex.CCS.Common.Data.Units
{
    /// <summary>
    /// Seconds is zero and therefore the default unit.
    /// </summary>
    public enum TimeValueEnum
    {
        Seconds,
        Minutes,
        Hours,

        // Other spellings of the members above.
        Sec = Seconds,
        Min = Minutes,
        Hrs = Hours,
    }
}
