/*
 * Object dictionary read result; the response bytes and stack status are held by OdResponseBase.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class GetOdResult : OdResponseBase
    {
        public GetOdResult(byte[] responseData, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(responseData, ffLibStatus, ffLibStatusString)
        {
        }
    }
}
