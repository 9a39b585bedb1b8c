/*
 * Carries a Status and the action Reference found by name; the constructor rejects a null status
 * but accepts a null action.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetActionByNameResult
    {
        public Status Status { get; private set; }

        public Reference Action { get; private set; }

        public GetActionByNameResult(Status status, Reference action)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            // Status is assigned only after the check and has a private setter, so a constructed
            // instance never has a null Status.
            Status = status;
            Action = action;
        }
    }
}
