/*
 * A named ValueItem, unlike its NonValueItem siblings, with an unsigned ItemId fixed at
 * construction.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class Variable : ValueItem
    {
        public uint ItemId { get; private set; }
        public Variable(string name, uint itemId) : base(name)
        {
            ItemId = itemId;
        }
    }
}
