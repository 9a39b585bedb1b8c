/*
 * Object type marker; its filters also match TopLevelFunctionalGroupType targets.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class FunctionalGroupType : BaseObjectType
    {
    }
}
