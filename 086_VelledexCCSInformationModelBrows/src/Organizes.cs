/*
 * Public reference marker; a PublicReferenceType ReferenceFilter also matches it.
 */
namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class Organizes : PublicReferenceType
    {
    }
}
