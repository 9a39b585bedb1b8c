/*
 * Private reference marker; a PrivateReferenceType ReferenceFilter also matches it.
 */
namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class HasEdit : PrivateReferenceType
    {
    }
}
