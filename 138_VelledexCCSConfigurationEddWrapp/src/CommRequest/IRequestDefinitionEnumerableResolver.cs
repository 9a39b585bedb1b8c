/*
 * Converts request-related enumerations between workspace and wrapper: a request operation maps to
 * a wrapper command type, while wrapper command operations, data item flags and response code
 * types map back to workspace values.
 */
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest
{
    public interface IRequestDefinitionEnumerableResolver
    {
        WrapperCommandType GetWrapperCommandType(RequestOperation requestOperation);

        RequestOperation GetRequestOperation(WrapperCommandOperation wrapperCommandOperation);

        ReferenceFlag ResolveDataItemFlag(WrapperDataItemFlagEnumerations wrapperDataItemFlag);

        ResponseCodeType GetResponseCodeType(WrapperResponseCodeType wrapperResponseCodeType);
    }
}
