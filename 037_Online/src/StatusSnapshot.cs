using Velledex.CCS.Common.Status;

public class StatusSnapshot
{
	private Status statusObject;

	public Status Status
	{
		get => statusObject;
		set => statusObject = value;
	}

	/// <summary>
	/// Starts at zero.
	/// </summary>
	public long Sequence2 { get; set; }

	public StatusSnapshot()
	{
		// A new snapshot reports the device as offline with an error status until a real status is
		// assigned.
		Status = new Status((StatusCodes.ConfigurationStatusCode)StatusCodes.ConfigurationStatusCode.OfflineDevice, StatusType.Error, true);
		Sequence2 = 0;
	}
}
