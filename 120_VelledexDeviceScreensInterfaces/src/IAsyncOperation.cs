namespace Velledex.DeviceScreens.Interfaces
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// Asynchronous Task Operation object.
	/// It executes an asynchronous task and awaits and handles any exception.
	/// </summary>
	public interface IAsyncOperation : IDisposable
	{
		/// <summary>
		/// Executes the Task parameter
		/// </summary>
		/// <param name="task">Task being executed</param>
		void Execute(Func<Task> task);

		/// <summary>
		/// Holds the task currently being executed
		/// </summary>
		Task Task { get; }

		/// <summary>
		/// Returns the Current Task Status
		/// </summary>
		AsyncOperationTaskStatus Status { get; }

		/// <summary>
		/// Returns true when the Task has wrapped up succesfully.
		/// </summary>
		bool IsSuccessfullyCompleted { get; }

		/// <summary>
		/// Returns true if the Task is not Completed and calling Task Await is a valid operation. If the Task has faulted or already finished, this property will return false.
		/// </summary>
		bool CanBeAwaited { get; }

		/// <summary>
		/// Aggregated AggregateException. is only set in the case AsyncOperationTaskStatus is set to Faulted.
		/// </summary>
		AggregateException Exception { get; }

		/// <summary>
		/// InnerException of the Aggregated AggregateException. This is 
		/// only valid when AsyncOperationTaskStatus is set to Faulted. the
		/// </summary>
		Exception InnerException { get; }

		/// <summary>
		/// Error Message of the Aggregated AggregateException.This is valid when AsyncOperationTaskStatus is set to Faulted. the error message generally indicates that there is an exception generated.
		/// </summary>
		string ErrorMessage { get; }
	}
}
