/*
 * A named NonValueItem that also carries an unsigned ItemId.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Items.DDItem
{
    public class Record : NonValueItem
    {
        /// <summary>
        /// Set only by the constructor; the private setter blocks changes from outside.
        /// </summary>
        public uint ItemId { get; private set; }
        public Record(string name, uint itemId) : base(name)
        {
            ItemId = itemId;
        }
    }
}
