/*
 * Subtype of FunctionalGroupType, so that type's TargetFilter also matches it.
 */
namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class TopLevelFunctionalGroupType : FunctionalGroupType
    {
    }
}
