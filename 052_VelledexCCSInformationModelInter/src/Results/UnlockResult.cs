/*
 * Reports the outcome of an unlock request as a plain mutable record holding the SystemId the
 * result belongs to, its Status and the Node that was unlocked. The parameterless constructor
 * leaves every field at its default so the properties can be set one by one afterwards.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class UnlockResult : IResult
    {
        private SystemId id;
        private Status status;
        private Node node;

        public UnlockResult()
        {
        }

        /// <summary>
        /// Each value goes through its property setter, which stores it without validation, so a
        /// null Node is kept as is.
        /// </summary>
        public UnlockResult(SystemId id, Status status, Node node)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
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
        /// Returns the Node with the unlocked Variable, Action, Transfer or
        /// Command.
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
    }
}
