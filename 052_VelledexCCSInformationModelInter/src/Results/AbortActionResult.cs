namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;

    /// <summary>
    ///  This is the Abort Action Result class
    /// </summary>
    public class AbortActionResult : IResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbortActionResult"/> class
        /// </summary>
        public AbortActionResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbortActionResult"/> class
        /// </summary>
        /// <param name="id">System Id</param>
        /// <param name="actionId">Action Id</param>
        /// <param name="status">System Status</param>
        public AbortActionResult(SystemId id, ActionId actionId, Status status)
        {
            // This constructor assigns its arguments without checking them, so null ids or a null
            // status can end up in the result.
            this.ActionId = actionId;
            // The public setters and parameterless constructor allow the result to be filled in
            // after construction, so these values may still be replaced.
            this.Id = id;
            this.Status = status;
        }

        /// <summary>
        /// Gets or sets Action Id
        /// </summary>
        public ActionId ActionId { get; set; }

        /// <summary>
        /// Gets or sets System Id of the Node Graph
        /// </summary>
        public SystemId Id { get; set; }

        /// <summary>
        /// Gets or sets Status
        /// </summary>
        public Status Status { get; set; }
    }
}
