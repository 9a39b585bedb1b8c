/*
 * An AttributeKeywordItem with no state of its own, built without arguments.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class YAxis : AttributeKeywordItem
    {
        public YAxis() : base()
        {
        }
    }
}
