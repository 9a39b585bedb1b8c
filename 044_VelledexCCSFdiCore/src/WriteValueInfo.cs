/*
 * Describes one value to write: the target item reference, the value as an untyped object, and an
 * IsLocal flag. All three are set once in the constructor. Nothing here checks the value against
 * the item's type.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public class WriteValueInfo
    {
        public IdedValueItemReferenceIdentifier ValueIdentifier
        {
            get;
            private set;
        }

        public object Value
        {
            get;
            private set;
        }

        public bool IsLocal
        {
            get;
            private set;
        }

        public WriteValueInfo(IdedValueItemReferenceIdentifier valueIdentifier, object value, bool isLocal)
        {
            this.ValueIdentifier = valueIdentifier;
            this.Value = value;
            this.IsLocal = isLocal;
        }
    }
}
