/*
 * Pairs a parameter node with its variable type; both can be reassigned.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;
    
    public interface IParameterInfoSpecifier
    {
        IParameterBase ParameterNode { get; set; }

        VariableTypeEnum VariableType { get; set; }
    }
}
