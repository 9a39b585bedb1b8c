using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Specifier for GetUnitRelationByName: the name of the unit relation to find among the items of the
    /// parent's block.
    /// </summary>
    public class EddUnitRelationByNameSpecifier
    {
        public EddUnitRelationByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, string itemName, CallHandleContext context)
        {
            ParentReferenceIdentifier = parentReferenceIdentifier;
            ItemName = itemName;
            Context = context;
        }

        public ReferenceIdentifier ParentReferenceIdentifier { get; }

        public string ItemName { get; }

        public CallHandleContext Context { get; }
    }
}
