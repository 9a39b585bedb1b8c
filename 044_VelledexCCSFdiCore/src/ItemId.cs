/*
 * Pairs a numeric id with a definedness flag; the one-argument constructor always marks the id as
 * defined.
 */
namespace Velledex.CCS.Fdi.Core
{
    public class ItemId
    {
        public uint Id { get; private set; }
        public bool IsDefined { get; private set; }

        public ItemId(uint id)
        {
            Id = id;
            IsDefined = true;
        }

        public ItemId(uint id, bool isDefined)
        {
            Id = id;
            IsDefined = isDefined;
        }
    }
}
