namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// OD index where a standard MIB section starts in a device.
    /// </summary>
    public class GetMibOdIndexResult : FfLibResultBase
    {
        public GetMibOdIndexResult(ushort baseOdIndex, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            BaseOdIndex = baseOdIndex;
        }

        public ushort BaseOdIndex { get; }
    }
}
