/*
 * Subtype of AliasType, so an AliasType TargetFilter also matches it.
 */
namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class VariableAliasType : AliasType
    {
    }
}
