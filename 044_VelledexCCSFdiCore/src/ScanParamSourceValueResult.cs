/*
 * Pairs a parameter reference identifier with its source value as one scan result. Unlike the
 * device-level result, both properties stay publicly settable after construction.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public class ScanParamSourceValueResult
    {
        private IdedValueItemReferenceIdentifier m_refId;
        private SourceValue m_value;

        public IdedValueItemReferenceIdentifier RefId { get { return m_refId; } set { m_refId = value; } }
        public SourceValue Value { get { return m_value; } set { m_value = value; } }

        public ScanParamSourceValueResult(IdedValueItemReferenceIdentifier refId, SourceValue value)
        {
            RefId = refId;
            Value = value;
        }
    }
}
