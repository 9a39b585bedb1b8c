/*
 * Parameter states with explicit values spaced by 10 from 10 to 180, so no member is 0 and a
 * default-initialized field holds no named state.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Defines the various states in which parameter states can exist.
    /// </summary>
    public enum ParameterStateEnum : int
    {
        NotReady                  =    10,
        Ready                     =    20,
        InactiveSubscription      =    30,
        UncertainValueQuality     =    40,
        BadValueQuality           =    50,
        ModifiedWriteAsOneRelation = 60,
        SuccessfullyEdited        =    70,
        InvalidInput              =    80,
        ErrorWriting              =    90,
        WritePending              =   100,
        SuccessfullyWritten       =   110,
        ValueOutOfRange           =   120,
        RefreshActionFailed       =   130,
        ConstantParameter = 140,
        Changed = 150,
        MatchChanged = 160,
        NotProcessedSet = 170,
        /// <summary>
        /// New states should use unused values, because changing an existing number changes what
        /// stored or compared states mean.
        /// </summary>
        ApplyingEdit = 180,
    }
}
