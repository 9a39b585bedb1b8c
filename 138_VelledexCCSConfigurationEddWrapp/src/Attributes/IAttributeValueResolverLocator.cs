/*
 * Finds the value resolver that converts values of a given attribute name.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;



namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes
{
    public interface IAttributeValueResolverLocator
    {
        IAttributeValueResolver GetAttributeValueResolver(AttributeNameEnum attributeName);
    }
}
