namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// TaskNotFound is zero, so a default status reads as TaskNotFound.
	/// </summary>
	public enum AsyncOperationTaskStatus
	{
		TaskNotFound = 0,
		Completed, //Task is completed.
		CanBeAwaited, //wait for the task to complete before using Dialog Boxes.
		Faulted, // Aggregate exception occurred
	}
}
