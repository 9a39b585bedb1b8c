/*
 * Carries a Status and a single child Reference; the constructor throws ArgumentNullException for
 * a null status, while a null child is accepted.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetChildResult
    {
        public Status Status { get; private set; }

        public Reference Child { get; private set; }

        public GetChildResult(Status status, Reference child)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            // Both setters are private, so from here on Status stays non-null for the life of the
            // object.
            Status = status;
            Child = child;
        }
    }
}
