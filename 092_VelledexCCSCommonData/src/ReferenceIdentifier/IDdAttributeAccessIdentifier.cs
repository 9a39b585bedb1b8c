/*
 * Exposes an attribute access key, both as a CompoundKey and as a string.
 */
namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    public interface IDdAttributeAccessIdentifier
    {
        CompoundKey AttributeAccessKey { get; }

        string GetAttributeAccessKeyAsString();
    }
}
