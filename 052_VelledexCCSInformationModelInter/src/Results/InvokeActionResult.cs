/*
 * Carries an action invocation's outcome as settable id, status, node and action id properties,
 * exposed through IResult.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class InvokeActionResult : IResult
    {
        public InvokeActionResult()
        {
        }

        /// <summary>
        /// Assigns each argument unchanged and unchecked; the parameterless constructor instead
        /// leaves all four at their defaults.
        /// </summary>
        public InvokeActionResult(SystemId id, Status status, Node node, ActionId actionId)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            this.ActionId = actionId;
        }

        public SystemId Id { get; set; }

        public Status Status { get; set; }

        public Node Node { get; set; }

        public ActionId ActionId { get; set; }
    }
}
