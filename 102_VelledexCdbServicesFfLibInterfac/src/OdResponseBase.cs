namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Result of an object dictionary access: the raw response bytes, and on a confirmed error the
    /// device's FMS error.
    /// </summary>
    public class OdResponseBase : FfLibResultBase
    {
        public OdResponseBase(byte[] responseData, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            ResponseData = responseData;
        }

        public byte[] ResponseData { get; set; }

        public CnfErrorResponse CnfErrorResponse { get; set; }
    }
}
