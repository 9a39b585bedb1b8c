namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// H1 link (DLME) settings the stack uses as link master; a new instance holds the defaults.
    /// </summary>
    public class NetManagementParams
    {
        public ushort SlotTime { get; set; } = 8;
        public byte PerDlpduPhlOverhead { get; set; } = 4;
        public byte MaxResponseDelay { get; set; } = 5;
        public byte FirstUnpolledNodeId { get; set; } = 36;
        public ushort ThisLink { get; set; } = 0;
        public byte MinInterPduDelay { get; set; } = 16;
        public byte NumConsecUnpolledNodeId { get; set; } = 196;
        public byte PreambleExtension { get; set; } = 0;
        public byte PostTransGapExtension { get; set; } = 0;
        public byte MaxInterChanSignalSkew { get; set; } = 0;
        public byte TimeSyncClass { get; set; } = 4;
    }
}
