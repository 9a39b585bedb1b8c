using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// Return a either a byte[] or a file path. The system will create and own the
    /// directory structure of the file to I/O devices so that it can track
    /// the number of generated files and delete them an appropriate time.
    /// </summary>
    public class TransferResult : IResult
    {
        private SystemId id;
        private Status status;
        private Node node;
        private string data;

        public TransferResult()
        {
        }

        /// <summary>
        /// The data parameter maps to ReceiveData. The naming differs, so keep them in step when
        /// editing.
        /// </summary>
        public TransferResult(SystemId id, Status status, Node node, string data)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            // Assigned unchanged, and null is allowed for transfers that produce nothing to
            // receive.
            this.ReceiveData = data;
        }

        /// <summary>
        /// ID Association of result.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// Returns the Node with the Transfer Node. Null
        /// if status doesn't meet Ok.
        /// </summary>
        public Node Node
        {
            get
            {
                return this.node;
            }

            set
            {
                this.node = value;
            }
        }

        /// <summary>
        /// Returns the resulting data from the Transfer execution. Null
        /// if not receivable.
        /// </summary>
        public string ReceiveData
        {
            get
            {
                return this.data;
            }

            // No check ties this to Status, so a non-Ok result can still carry data if a producer
            // sets it.
            set
            {
                this.data = value;
            }
        }
    }
}
