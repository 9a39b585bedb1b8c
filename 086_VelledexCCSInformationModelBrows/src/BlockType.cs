/*
 * Object type marker without members, compared by runtime type in TargetFilter.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class BlockType : BaseObjectType
    {
    }
}
