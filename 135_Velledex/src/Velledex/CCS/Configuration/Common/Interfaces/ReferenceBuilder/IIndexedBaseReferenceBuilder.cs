using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Builds the references of the elements an indexed item (a vector) holds.
    /// </summary>
    public interface IIndexedBaseReferenceBuilder
    {
        /// <summary>
        /// Builds the reference of one element under its parent.
        /// </summary>
        /// <param name="eddServiceReference">The element as the EDD service returned it.</param>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier);
    }
}
