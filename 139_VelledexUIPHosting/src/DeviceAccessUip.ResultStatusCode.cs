/*
 * Translates the status carried by an IResult into an FDI StatusCode for the DeviceAccessUip
 * wrapper. The status data object is matched by its runtime type against three status enums, and
 * each of those enums is mapped value by value. Anything not matched is then checked against
 * EddWrapperErrorType. Failing that, the result's success flag alone picks Good or Bad. Every path
 * returns a code, and unlisted values within a matched enum fall to plain Bad.
 */
namespace Velledex.UIPHosting
{
    using System.Collections.Concurrent;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Interfaces.Results;
    using Fdi.DeviceAccess;
    using CommunicationManagerStatus = Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus;
    using ConfigurationStatusCode = Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode;
    using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;

    /// <summary>
    /// Wrapper Class for DeviceAccess, jusst for FDI-Compliance reasons
    /// </summary>
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        /// Pure mapping with no shared state. Both result and its Status are dereferenced before
        /// any check, so neither may be null. Example: CommunicationManagerStatus.NoResponse takes
        /// the third case and yields BadDeviceNotResponding.
        /// </summary>
        private StatusCode ConvertIResultToFDIStatusCode(IResult result)
        {
            // Type patterns never match null, so a null StatusData skips both switches and ends at
            // the IsSuccessful fallback.
            switch (result.Status.StatusData)
            {
                case ConfigurationStatusCode x:
                    switch (x)
                    {
                        // Unspecified is treated exactly like Success and maps to Good.
                        case ConfigurationStatusCode.Unspecified:
                        case ConfigurationStatusCode.Success:
                            return StatusCode.Good;
                        case ConfigurationStatusCode.ItemInformationNotFound:
                        case ConfigurationStatusCode.PropertyNotFound:
                            return StatusCode.BadAttributeIdInvalid;
                        case ConfigurationStatusCode.CurveNameEmpty:
                            return StatusCode.BadIndexRangeInvalid;
                        case ConfigurationStatusCode.PropertyEvalFailed:
                        case ConfigurationStatusCode.TranslationDiscreteValNotFound:
                            return StatusCode.BadTypeMismatch;
                        case ConfigurationStatusCode.CompilingEDDL:
                            return StatusCode.BadTooManyOperations;
                        case ConfigurationStatusCode.DirSectionNotFound:
                            return StatusCode.BadOutOfRange;
                        case ConfigurationStatusCode.BlockTypeNotFound:
                        case ConfigurationStatusCode.ModuleTypeNotFound:
                        case ConfigurationStatusCode.ParentModuleNotFound:
                            return StatusCode.BadNotSupported;
                        case ConfigurationStatusCode.HistoryDataUploadFailed:
                            return StatusCode.BadDeviceFailure;
                        case ConfigurationStatusCode.ExceptionThrown:
                            return StatusCode.BadUnexpectedError;
                        // Any configuration value not listed above maps to generic Bad rather than
                        // a specific code.
                        default:
                            return StatusCode.Bad;
                    }

                case InformationModelStatus x :
                    // Unlike the configuration and communication enums, information model status
                    // consults IsSuccessful first. Any value the status itself reports as
                    // successful therefore becomes Good before the per-value mapping below is
                    // reached.
                    if (result.Status.IsSuccessful)
                    {
                        return StatusCode.Good;
                    }

                    switch (x)
                    {
                        // Data not yet cached is the only case in this method mapped to Uncertain
                        // rather than to Good or a Bad code.
                        case InformationModelStatus.DataNotYetCached:
                            return StatusCode.Uncertain;
                        case InformationModelStatus.TagNotDefined:
                        case InformationModelStatus.TagInstanceNotFound:
                        case InformationModelStatus.ParameterNotDefined:
                            return StatusCode.BadNodeIdInvalid;
                        case InformationModelStatus.ParameterReadOnly:
                            return StatusCode.BadNotWritable;
                        case InformationModelStatus.PrimaryVariableNotDefined:
                            return StatusCode.BadAttributeIdInvalid;
                        case InformationModelStatus.AlgorithmNotFound:
                        case InformationModelStatus.UnknownCurveAlgorithmException:
                            return StatusCode.BadNotSupported;
                        default  :
                            return StatusCode.Bad;
                    }

                case CommunicationManagerStatus x :
                    switch (x)
                    {
                        // UnknownError maps to BadUnexpectedError, the same code the configuration
                        // branch uses for a thrown exception.
                        case CommunicationManagerStatus.UnknownError:
                            return StatusCode.BadUnexpectedError;
                        case CommunicationManagerStatus.Success:
                            return StatusCode.Good;
                        case CommunicationManagerStatus.NoResponse:
                        case CommunicationManagerStatus.CommunicationFailure:
                            return StatusCode.BadDeviceNotResponding;
                        case CommunicationManagerStatus.InvalidDeviceAddress:
                            return StatusCode.BadConfigurationError;
                        case CommunicationManagerStatus.OperationNotCompleted:
                            return StatusCode.BadDeviceFailure;
                        case CommunicationManagerStatus.HistoryDataRequestIsBeingProcessedByTheDevice:
                            return StatusCode.BadOutOfService;
                        default :
                            return StatusCode.Bad;
                    }
            }

            // Reached only when StatusData is none of the three enums above, since every branch of
            // the first switch returns.
            switch (result.Status.StatusData)
            {
                case EddWrapperErrorType x:
                    // Only None counts as good; every other wrapper error collapses to plain Bad
                    // with no finer mapping.
                    if (x == EddWrapperErrorType.None)
                    {
                        return StatusCode.Good;
                    }

                    return StatusCode.Bad;
            }

            // Fallback for status data of any other type or null: the boolean success flag alone
            // decides between Good and Bad.
            if (result.Status.IsSuccessful)
            {
                return StatusCode.Good;
            }

            return StatusCode.Bad;
        }
    }
}
