namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Wrapper Equivalent of Tokamak's FDI_TIME_FORMAT_T flags.
    /// Defines the Time Scale flags.
    /// </summary>
    public enum WrapperTimeScaleEnumerations
    {
        /// <summary>
        /// Zero means no time scale; the explicit values must match the native flags.
        /// </summary>
        None = 0,
        Seconds = 1,
        Minutes = 2,
        Hours = 3,
        WrapperTimeScale_Milliseconds,

        // Other spellings of the members above.
        WrapperTimeScale_Seconds = Seconds,
        WrapperTimeScale_Minutes = Minutes,
        WrapperTimeScale_Hours = Hours,
    }
}
