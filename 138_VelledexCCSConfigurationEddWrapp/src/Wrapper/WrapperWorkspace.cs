/*
 * Holds a block instance number and a call context as one pair, fixed after construction because
 * both setters are private and only the constructor assigns them.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    using Velledex.CCS.Fdi.Core;

    public class WrapperWorkspace
    {
        private uint _blockInstance;
        private CallHandleContext _context;

        public uint BlockInstance { get => _blockInstance; private set => _blockInstance = value; }
        public CallHandleContext Context { get => _context; private set => _context = value; }

        public WrapperWorkspace(uint blockInstance, CallHandleContext context)
        {
            this.BlockInstance = blockInstance;
            this.Context = context;
        }
    }
}
