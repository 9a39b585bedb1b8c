/*
 * Result of a parameter write: response bytes and stack status, both held by OdResponseBase.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class WriteParamResult : OdResponseBase
    {
        public WriteParamResult(byte[] responseData, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(responseData, ffLibStatus, ffLibStatusString)
        {
        }
    }
}
