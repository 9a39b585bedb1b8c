/*
 * Response code categories valued by position, from Success at 0 to False at 13.
 */
namespace Velledex.CCS.Common.Data.ValueData
{
    public enum ResponseCodeType
    {
        Success,
        MiscWarning,
        DataEntryWarning,
        DataEntryError,
        ModeError,
        ProcessError,
        MiscError,
        Undefined,
        Command,
        Communication,
        CommunicationAndDevice,
        CommunicationError,
        Device,
        False,

        // Other spellings of the members above.
        NoError = Success,
        /// <summary>
        /// Mode is an alias of ModeError, value 4, not a separate code.
        /// </summary>
        Mode = ModeError,
    }
}
