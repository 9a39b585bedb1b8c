/*
 * Carries an integer status and a header string, both set at construction and not settable from
 * outside.
 */
namespace Velledex.CCS.Common.Data.ValueData
{
    public class GpeCommunicationStatus : CommunicationResponse
    {
        public int Status { get; private set; }
        public string Header { get; private set; }

        public GpeCommunicationStatus(int status, string header)
        {
            Status = status;
            Header = header;
        }
    }
}
