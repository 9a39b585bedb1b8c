namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Different response code types.
    /// </summary>
    public enum WrapperResponseCodeType
    {
        /// <summary>
        /// Explicit values keep the numbers stable; zero is the only success code.
        /// </summary>
        Success = 0,
        MiscWarning = 1,
        DataEntryWarning = 2,
        DataEntryError = 3,
        ModeError = 4,
        ProcessError = 5,
        MiscError = 6,
        CmdSpec,
        Comm,
        Device,
        DeviceMode,
        Both,
        False,

        // Other spellings of the members above.
        NoError = Success,
    }
}
