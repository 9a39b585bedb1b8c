/*
 * Reference base class; its ReferenceFilter matches HasComponent and Organizes.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class PublicReferenceType : BaseReferenceType
    {

    }
}
