using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// One parameter value of a device's file data exchanged with the sync service: the parameter, the policy
    /// value of the file element it belongs to, its type and size, and the value read.
    /// </summary>
    public class FileElement
    {
        public FileElement(IdedValueItemReferenceIdentifier parameterRid, string policyValue, VariableTypeEnum type, int size, Value value)
        {
            ParameterRid = parameterRid;
            PolicyValue = policyValue;
            Type = type;
            Size = size;
            Value = value;
        }

        public IdedValueItemReferenceIdentifier ParameterRid { get; private set; }

        public string PolicyValue { get; private set; }

        public VariableTypeEnum Type { get; private set; }

        public int Size { get; private set; }

        public Value Value { get; private set; }
    }
}
