/*
 * A named NonValueItem with an unsigned ItemId that is fixed at construction.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class ValueArray : NonValueItem
    {
        public uint ItemId { get; private set; }
        public ValueArray(string name, uint itemId) : base(name)
        {
            ItemId = itemId;
        }
    }
}
