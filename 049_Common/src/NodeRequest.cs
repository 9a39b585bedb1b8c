using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This class defines the data of one attribute write: the node, the attribute name and the value.
/// </summary>
public class NodeRequest
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="node">Node whose attribute is written</param>
    /// <param name="attributeName">Name of the attribute</param>
    /// <param name="value">Value to write</param>
    /// <param name="callContext">Call context</param>
    public NodeRequest(INode node, string attributeName, object value, CallContext callContext)
    {
        // The node is stored as given and the attribute name as its name.
        this.node = node;
        name = attributeName;
        // The value is kept as an untyped payload; callers cast it back.
        payload = value;
        // Call context travels with the request so the handler runs under the caller's context.
        this.callContext = callContext;
    }

    // Properties
    public INode GetNode()
    {
        return node;
    }

    public string GetName()
    {
        return name;
    }

    public object GetPayload()
    {
        return payload;
    }

    public CallContext GetCallContext()
    {
        return callContext;
    }

    // Fields
    private INode node;

    private string name;

    private object payload;

    private CallContext callContext;
}
