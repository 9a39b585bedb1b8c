using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Provides an interface for building an associated Reference object.
    /// </summary>
    public interface IReferenceBuilder
    {
        /// <summary>
        /// Gets collection of ItemTypeEnum which are container ItemTypes
        /// </summary>
        IEnumerable<ItemTypeEnum> ContainerItemTypes { get; }
       
        /// <summary>
        /// Builds a Reference object by which method tp call and the parent reference identifier. 
        /// </summary>
        /// <param name="eddServiceReference">The method to call to retrieve the reference object itself.</param>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <returns>Reference</returns>
        Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier);
    }
}
