/*
 * Returns the Status of translating a moniker together with the Reference it produced; both are
 * set only in the constructor.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class TranslateMonikerResult
    {
        public Status Status { get; private set; }
        public Reference Reference { get; private set; }
        public TranslateMonikerResult(Status status, Reference reference)
        {
            // Only status is checked, with ArgumentNullException; reference may be null and is
            // stored as given.
            if (status is null) throw new ArgumentNullException(nameof(status));
            Status = status;
            Reference = reference;
        }
    }
}
