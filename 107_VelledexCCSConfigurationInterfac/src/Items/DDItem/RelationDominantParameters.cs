/*
 * An AttributeKeywordItem adding no members; its constructor takes no arguments.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class RelationDominantParameters : AttributeKeywordItem
    {
        public RelationDominantParameters() : base()
        {
        }
    }
}
