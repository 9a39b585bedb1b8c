using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// A node that stands for a connection to a device.
/// </summary>
public interface IConnectionNode : INode
{
}
