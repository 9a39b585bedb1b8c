/*
 * Carries the result of invoking an action: a Status and the ActionId of the running action, both
 * fixed once the constructor sets them.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class InvokeActionResult
    {
        public Status Status { get; private set; }
        public ActionId RunningActionId { get; private set; }
        public InvokeActionResult(ActionId actionId, Status status)
        {
            RunningActionId = actionId;
            Status = status;
        }
    }
}
