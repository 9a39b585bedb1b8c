/*
 * Adds no members to Reference; the constructor passes the identifier and DdItem straight to the
 * base, so only the type differs.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class AttributeKeywordReference : Reference
    {
        public AttributeKeywordReference(DdItemReferenceIdentifier identifier, DdItem ddItem) : base(identifier, ddItem)
        {
        }
    }
}
