using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Specifier for GetReferenceArrayByName: the name of the reference array to find among the items of the
    /// parent's block.
    /// </summary>
    public class EddReferenceArrayByNameSpecifier
    {
        public EddReferenceArrayByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, string referenceArrayName, CallHandleContext context)
        {
            ParentReferenceIdentifier = parentReferenceIdentifier;
            ReferenceArrayName = referenceArrayName;
            Context = context;
        }

        public ReferenceIdentifier ParentReferenceIdentifier { get; }

        public string ReferenceArrayName { get; }

        public CallHandleContext Context { get; }
    }
}
