/*
 * An AttributeKeywordItem with no extra state; it is a separate type from Vectors.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class Vector : AttributeKeywordItem
    {
        public Vector() : base()
        {
        }
    }
}
