/// <summary>
/// Lifecycle states of a service, with Unknown numbered zero.
/// </summary>
public enum ServiceStatus
{
	Unknown = 0,
	Starting = 1,
	Running = 2,
	Stopping = 3,
	Stopped = 4,
	Faulted = 5,
	Restarting = 6,
}
