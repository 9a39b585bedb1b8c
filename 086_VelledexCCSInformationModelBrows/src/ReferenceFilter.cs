/*
 * Accepts a reference when its reference type is an instance of the held type's runtime class or
 * of a subclass. The held instance serves only for its runtime type: a PublicReferenceType filter
 * matches HasComponent and Organizes but not HasEdit.
 */
using System;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class ReferenceFilter : IFilter
    {
        private BaseReferenceType _referenceType;
        public BaseReferenceType ReferenceType
        {
            get => _referenceType; set => _referenceType = value;
        }

        public ReferenceFilter()
        {

        }

        public ReferenceFilter(BaseReferenceType referenceType)
        {
            if (referenceType == null)
            {
                throw new ArgumentNullException("referenceType", "ReferenceType type is null");
            }
            ReferenceType = referenceType;
        }

        public bool Validate(ReferenceInfo referenceInfo)
        {
            if (referenceInfo == null)
            {
                throw new ArgumentNullException("referenceInfo", "ReferenceInfo is null");
            }
            // A null reference type on the reference yields false.
            return ReferenceType.GetType().IsInstanceOfType(referenceInfo.ReferenceType);
        }
    }
}
