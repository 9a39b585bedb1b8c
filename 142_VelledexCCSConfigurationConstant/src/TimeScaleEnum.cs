namespace Velledex.CCS.Configuration.Constants
{
    /// <summary>
    /// Time scale of a time-format attribute, as the configuration layer names it; the EDD engine's
    /// counterpart is WrapperTimeScaleEnumerations.
    /// </summary>
    public enum TimeScaleEnum
    {
        WrapperTimeScale_Milliseconds,
        WrapperTimeScale_Seconds,
        WrapperTimeScale_Minutes,
        WrapperTimeScale_Hours,
        None,

        // Other spellings of the members above.
        Seconds = WrapperTimeScale_Seconds,
        Minutes = WrapperTimeScale_Minutes,
        Hours = WrapperTimeScale_Hours,
    }
}
