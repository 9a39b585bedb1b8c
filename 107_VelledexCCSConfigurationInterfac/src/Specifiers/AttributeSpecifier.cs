/*
 * Wraps one AttributeNameEnum value; unlike the other specifiers it carries no CallContext and
 * does not implement ISpecifier.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class AttributeSpecifier
    {
        public AttributeNameEnum AttributeName { get; private set; }

        public AttributeSpecifier(AttributeNameEnum attributeName)
        {
            AttributeName = attributeName;
        }
    }
}
