/*
 * Bundles a DdItemReferenceIdentifier with the CallContext of a request into an immutable
 * ISpecifier; both values are stored as given, with no null checks.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class ApplyDdTemplateSpecifier : ISpecifier
    {
        public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        public CallContext Context { get; private set; }
        
        public ApplyDdTemplateSpecifier(DdItemReferenceIdentifier referenceIdentifier, CallContext context)
        {
            ReferenceIdentifier = referenceIdentifier;
            Context = context;
        }
    }
}
