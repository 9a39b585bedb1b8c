/*
 * Records, for one item named by a DdItemReferenceIdentifier, a Status and the
 * CommunicationResponse received, all fixed at construction through private setters.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
	public class CommitVariableResult
	{
		public Status Status { get; private set; }

		public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

		public CommunicationResponse CommunicationResponse { get; private set; }

		/// <summary>
		/// No argument is checked here, so any of the three properties may be null if the caller
		/// passes null.
		/// </summary>
		public CommitVariableResult(Status status, DdItemReferenceIdentifier referenceIdentifier, CommunicationResponse communicationResponse)
		{
			Status = status;
			ReferenceIdentifier = referenceIdentifier;
			CommunicationResponse = communicationResponse;
		}
	}
}
