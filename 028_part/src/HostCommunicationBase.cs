/// <summary>
/// Base of the host communication channels of this HSI (HartModemHostComm); the channel itself
/// implements IHostComm.
/// </summary>
public abstract class HostCommunicationBase
{
}
