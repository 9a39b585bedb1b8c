namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// An axis of a chart, graph, source or waveform; its label, range, scaling and units are read
    /// as attributes of the node.
    /// </summary>
    public interface IUidAxis : IUidBase, IBaseNode
    {
    }
}
