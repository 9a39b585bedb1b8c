namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A plug-in (UIP) element of a UID; its label, help, uuid, validity and visibility are read
    /// as attributes of the node.
    /// </summary>
    public interface IUidPlugin : IUidBase, IBaseNode
    {
    }
}
