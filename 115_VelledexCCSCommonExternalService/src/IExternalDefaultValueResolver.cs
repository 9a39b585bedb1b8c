using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for accessing the value of the default value of a Revision Family parameter.
    /// </summary>
    public interface IExternalDefaultValueResolver
    {
        /// <summary>
        /// Returns the default value for the parameter indicated by the specified RID.
        /// </summary>
        /// <param name="systemId">The system id uniquely identifying a device.</param>
        /// <param name="paramRid">Parameter RID.</param>
        /// <param name="memberName">The parameter member name.</param>
        /// <param name="index">Index at where the Record or Array parameter is saved in DeviceIdentificationParameter.</param>
        /// <param name="paramTypeSize">Parameter information used for validation purpose.</param>
        /// <returns>The parameter's factory default value; may be <c>null</c>.</returns>
        DefaultValue GetDefaultValue(SystemId systemId, IdedValueItemReferenceIdentifier paramRid, 
                                        string memberName, uint index, ParameterTypeAndSize paramTypeSize);
    }
}
