namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Range of node addresses the LAS leaves unpolled, and the slot time.
    /// </summary>
    public class SetPollingRangeSpecifier
    {
        public SetPollingRangeSpecifier(byte firstUnpolledNodeId, byte numConsecUnpolledNodeId, ushort slotTime)
        {
            FirstUnpolledNodeId = firstUnpolledNodeId;
            NumConsecUnpolledNodeId = numConsecUnpolledNodeId;
            SlotTime = slotTime;
        }

        public byte FirstUnpolledNodeId { get; }

        public byte NumConsecUnpolledNodeId { get; }

        public ushort SlotTime { get; }
    }
}
