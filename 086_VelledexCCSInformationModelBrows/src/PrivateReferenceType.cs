/*
 * Reference base class; its ReferenceFilter matches HasComponentPrivate and HasEdit.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class PrivateReferenceType : BaseReferenceType
    {

    }
}
