/*
 * Carries a Status and a sequence of action references, throwing ArgumentNullException when the
 * status is null.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetActionSetResult
    {
        public Status Status { get; private set; }

        /// <summary>
        /// Actions is a public field rather than a property, so any holder of the result can
        /// reassign it; the constructor also accepts null here.
        /// </summary>
        public IEnumerable<Reference> Actions;

        public GetActionSetResult(Status status, IEnumerable<Reference> actions)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            Actions = actions;
            Status = status;
        }
    }
}
