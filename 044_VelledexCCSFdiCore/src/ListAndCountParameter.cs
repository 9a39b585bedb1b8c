/*
 * Pairs a reference to a count value item with a reference to a list item, both stored as given
 * without null checks.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public class ListAndCountParameter
    {
        public IdedValueItemReferenceIdentifier CountRefId { get; private set; }
        public IdedNonValueItemReferenceIdentifier ListRefId { get; private set; }

        public ListAndCountParameter(IdedValueItemReferenceIdentifier countRefId, IdedNonValueItemReferenceIdentifier listRefId)
        {
            CountRefId = countRefId;
            ListRefId = listRefId;
        }
    }
}
