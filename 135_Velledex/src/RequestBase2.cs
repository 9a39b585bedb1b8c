/// <summary>
/// Base of the requests a protocol rule keeps beside the comms request it sends, such as a command
/// definition with its request data.
/// </summary>
public abstract class RequestBase2
{
    protected RequestBase2()
    {
    }
}
