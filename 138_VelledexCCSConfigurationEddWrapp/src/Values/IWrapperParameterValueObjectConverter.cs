/*
 * Converts a wrapper parameter value to workspace form by variable type and size, reporting
 * success and returning the result through an out parameter.
 */
using Velledex.CCS.Common.Data;
using System;


namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Values
{
    public interface IWrapperParameterValueObjectConverter
    {
        Boolean ConvertWrapperParameterValueToWorkspaceParameterValue(VariableTypeEnum varTypeEnum, uint size, object valueFromWrapper, out object valueForWorkspace);
    }
}
