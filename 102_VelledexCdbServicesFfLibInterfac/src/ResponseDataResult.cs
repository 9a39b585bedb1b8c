/*
 * Response bytes with stack status; OdResponseBase holds all of it, and nothing is added here.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class ResponseDataResult : OdResponseBase
    {
        public ResponseDataResult(byte[] responseData, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(responseData, ffLibStatus, ffLibStatusString)
        {
        }
    }
}
