/*
 * Immutable record of one block in a BlockListResult: tag, starting index and profile, all fixed
 * by the constructor with no validation.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class BlockListEntry
    {
        public BlockListEntry(string blockTag, uint blockStartingOdIndex, ushort profile)
        {
            BlockTag = blockTag;
            BlockStartingOdIndex = blockStartingOdIndex;
            Profile = profile;
        }

        public string BlockTag { get; }

        public uint BlockStartingOdIndex { get; }

        public ushort Profile { get; }
    }
}
