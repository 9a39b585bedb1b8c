namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// The HART protocol at a given revision.
    /// </summary>
    public class HartProtocol : IHartProtocol
    {
        public HartProtocol(uint revision)
        {
            Revision = revision;
        }

        public uint Revision { get; }
    }
}
