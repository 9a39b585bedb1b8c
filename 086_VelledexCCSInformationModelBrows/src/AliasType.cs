/*
 * Object type marker; AliasType filters also match its two subclasses.
 */
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class AliasType : BaseObjectType
    {
    }
}
