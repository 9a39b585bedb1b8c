namespace Velledex.DeviceScreens.Interfaces
{
	using System.Threading.Tasks;

	/// <summary>
	/// Adds an Initialize Async method. 
	/// </summary>
	public interface IAsyncInitializer
	{
		/// <summary>
		/// Exposes initialization as a task, so callers can await it, not poll IsInitialized.
		/// </summary>
		Task InitializationTask { get; }

		bool IsInitialized { get; }

		Task InitializeAsync();
	}
}
