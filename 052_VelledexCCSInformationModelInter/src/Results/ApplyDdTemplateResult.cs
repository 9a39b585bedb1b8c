namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    ///  This is the Apply DD Template Result class. This contains information about the target node.
    /// </summary>
    public class ApplyDdTemplateResult : IResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyDdTemplateResult"/> class
        /// </summary>
        public ApplyDdTemplateResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyDdTemplateResult"/> class
        /// </summary>
        /// <param name="id">System Id</param>
        /// <param name="status">System Status</param>
        /// <param name="node">target node of the Node Graph</param>
        public ApplyDdTemplateResult(SystemId id, Status status, Node node)
        {
            // The assignment order does not matter because each property is set independently, and
            // nothing is checked, so any of the three may be null.
            this.Status = status;
            // Node is the node the template was applied to; it is stored as the same reference
            // that was passed in.
            this.Node = node;
            // The parameterless constructor leaves all three properties null until the public
            // setters fill them in.
            this.Id = id;
        }

        /// <summary>
        /// Gets or sets System Id of the Node Graph
        /// </summary>
        public SystemId Id { get; set; }

        /// <summary>
        /// Gets or sets Status of the Apply DD Template
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets the target node
        /// </summary>
        public Node Node { get; set; }
    }
}
