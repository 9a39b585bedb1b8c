/*
 * An AttributeKeywordItem with no extra state; it is a separate type from Vector.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class Vectors : AttributeKeywordItem
    {
        public Vectors() : base()
        {
        }
    }
}
