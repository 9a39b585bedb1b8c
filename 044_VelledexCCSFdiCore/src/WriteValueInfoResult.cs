/*
 * Pairs a WriteValueInfo with the status of writing it and, when available, the communication
 * response. Unlike the other properties, WriteValueInfo has a public setter and can be replaced
 * after construction.
 */
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Fdi.Core
{
    public class WriteValueInfoResult
    {
        public WriteValueInfo WriteValueInfo
        {
            get;
            set;
        }

        public Status Status
        {
            get;
            private set;
        }

        public CommunicationResponse CommunicationRespose
        {
            get;
            private set;
        }

        public WriteValueInfoResult(WriteValueInfo writeValueInfo, Status status, CommunicationResponse communicationResponse)
        {
            this.WriteValueInfo = writeValueInfo;
            this.Status = status;
            this.CommunicationRespose = communicationResponse;
        }

        public WriteValueInfoResult(WriteValueInfo writeValueInfo, Status status)
        {
            this.WriteValueInfo = writeValueInfo;
            this.Status = status;
            // This overload leaves CommunicationRespose null, so readers must check for null
            // before using it.
            this.CommunicationRespose = null;
        }
    }
}
