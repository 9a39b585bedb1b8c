/*
 * Adds a string form of the access key with its index left out.
 */
namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    public interface IFilterableDdAttributeAccessIdentifier : IDdAttributeAccessIdentifier
    {
        string GetAttributeAccessKeyWithoutIndexAsString();
    }
}
