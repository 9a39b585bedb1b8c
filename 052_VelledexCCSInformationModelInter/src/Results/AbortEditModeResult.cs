namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// This is the Abort Edit Mode Result Class
    /// </summary>
    public class AbortEditModeResult : IResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbortEditModeResult"/> class
        /// </summary>
        public AbortEditModeResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbortEditModeResult"/> class
        /// </summary>
        /// <param name="id">System Id</param>
        /// <param name="status">System Status</param>
        /// <param name="node">node of the Node Graph for which the Abort Edit Mode was called</param>
        public AbortEditModeResult(SystemId id, Status status, Node node)
        {
            // The arguments are stored without checks, so Node may be null and callers should
            // check it before use.
            this.Id = id;
            // Status is public and settable, so it can still be changed after this constructor has
            // run.
            this.Status = status;
            // Node is stored as the same reference that was passed in and can also be replaced
            // later through its public setter.
            this.Node = node;
        }

        /// <summary>
        /// Gets or sets System Id of the Node Graph
        /// </summary>
        public SystemId Id { get; set; }

        /// <summary>
        /// Gets or sets Status of the Abort Edit Mode
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets Node
        /// </summary>
        public Node Node { get; set; }
    }
}
