/*
 * An ItemKeywordItem that adds no state and takes no constructor arguments.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class RowBreak : ItemKeywordItem
    {
        public RowBreak() : base()
        {
        }
    }
}
