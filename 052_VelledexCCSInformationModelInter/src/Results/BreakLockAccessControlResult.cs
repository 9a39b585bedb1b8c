namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// This is the Break Lock Access Control Result class
    /// </summary>
    public class BreakLockAccessControlResult : IResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BreakLockAccessControlResult"/> class
        /// </summary>
        public BreakLockAccessControlResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BreakLockAccessControlResult"/> class
        /// </summary>
        /// <param name="id">System Id</param>
        /// <param name="status">System Status</param>
        /// <param name="node">node of the Node Graph for which the Break Lock Access Control was called</param>
        public BreakLockAccessControlResult(SystemId id, Status status, Node node)
        {
            // No argument is checked here, so a result can be built with a null id, status or
            // node.
            this.Id = id;
            // Status is publicly settable, so the value given here can be overwritten after
            // construction.
            this.Status = status;
            // Node is the node the break lock was called on; it is stored as the same reference
            // that was passed in and can be null.
            this.Node = node;
        }

        /// <summary>
        /// Gets or sets System Id of the Node Graph
        /// </summary>
        public SystemId Id { get; set; }

        /// <summary>
        /// Gets or sets Status of the Break Lock Access Control
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets Node
        /// </summary>
        public Node Node { get; set; }
    }
}
