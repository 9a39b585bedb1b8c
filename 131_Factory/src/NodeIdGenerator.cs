using Velledex.CCS.InformationModel.Data;

/// <summary>
/// Represents the class that generates node id.
/// </summary>
public class NodeIdGenerator : IRootNodeIdProvider
{
	/// <summary>
	/// Holds initial node id.
	/// </summary>
	private const int InitialNodeId = 111;
	/// <summary>
	/// Holds current node id.
	/// </summary>
	private int nodeId;
	/// <summary>
	/// Holds the lock object.
	/// </summary>
	private readonly object LockObject;

	/// <summary>
	/// Initializes a new instance of the <see cref="NodeIdGenerator"/> class.
	/// </summary>
	public NodeIdGenerator()
	{
		this.nodeId = NodeIdGenerator.InitialNodeId;
		this.LockObject = new object();
	}

	/// <summary>
	/// Generates unique node id.
	/// </summary>
	/// <returns>Node id.</returns>
	public NodeId GetRootNodeId()
	{
		NodeId id;
		lock (this.LockObject)
		{
			// Post-increment hands out the current value, so the first call returns 111, then 112;
			// the read and increment stay inside the lock so two threads never get the same value.
			int val = this.nodeId++;
			id = new NodeId(val.ToString());
		}

		return id;
	}
}
