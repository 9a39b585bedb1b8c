using Velledex.CCS.Common.Status;

/// <summary>
/// What an action node's cancel gave: its status.
/// </summary>
public class CancelActionResponse
{
    private Status returnValue;

    /// <summary>
    /// The status of the cancel.
    /// </summary>
    public Status GetReturnValue()
    {
        return returnValue;
    }

    public void SetReturnValue(Status value)
    {
        returnValue = value;
    }
}
