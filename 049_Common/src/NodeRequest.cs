using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This class defines the GetInstanceRequest data.
/// </summary>
public class NodeRequest
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="typeDefinition">Node to get</param>
    /// <param name="instanceBrowseName">Browse name of the instance</param>
    /// <param name="parentInstance">Parent node</param>
    /// <param name="callContext">Call context</param>
    public NodeRequest(INode typeDefinition, string instanceBrowseName, object parentInstance, CallContext callContext)
    {
        // The type definition is stored as the node to get and the browse name as its name.
        node = typeDefinition;
        name = instanceBrowseName;
        // The parent instance is kept as an untyped payload; callers cast it back.
        payload = parentInstance;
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
