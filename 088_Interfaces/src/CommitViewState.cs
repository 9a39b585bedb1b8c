using Velledex.CCS.Common.Status;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Interfaces.Results;

/// <summary>
/// A result containing the status, and the commit results (description of changes) that would result from a Commit method invocation
/// </summary>
public class CommitViewState
{
	/// <summary>
	/// Creates the CommitViewState
	/// </summary>
	public CommitViewState()
	{
		// Results starts as an empty list rather than null, so callers can enumerate it before
		// anything is assigned. The setter can still replace it with null, and nothing here guards
		// against that.
		Results = new List<ViewCommitChangesResult>();
	}



	/// <summary>
	/// The status of the commit view
	/// </summary>
	public Status Status { get; set; }


	/// <summary>
	/// The commit results (description of changes) that would result from a Commit method invocation
	/// </summary>
	public IEnumerable<ViewCommitChangesResult> Results { get; set; }
}
