/*
 * Carries one parameter's identifier, value and descriptive metadata for notification events. The
 * constructor sets every property, and only Value stays writable afterwards, so a value can be
 * replaced while the identity and type information stay fixed.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    public class ParameterValue
    {
        public IdedValueItemReferenceIdentifier ParameterId { get; private set; }
        public object Value { get; set; }
        public string Name { get; private set; }
        public ParameterTypeAndSize TypeAndSize { get; private set; }
        public ClassEnum Class { get; private set; }
        public bool IsCharacteristicRecord { get; private set; }

        /// <summary>
        /// varClass fills Class. No argument is checked, so a null identifier or name is stored as
        /// given.
        /// </summary>
        public ParameterValue(IdedValueItemReferenceIdentifier parameterId, object value, string name, ParameterTypeAndSize typeAndSize, ClassEnum varClass, bool isCharacteristicRecord)
        {
            ParameterId = parameterId;
            Value = value;
            Name = name;
            TypeAndSize = typeAndSize;
            Class = varClass;
            IsCharacteristicRecord = isCharacteristicRecord;
        }
    }
}
