using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers
{
    /// <summary>
    /// Resolves the wrapper's protocol enumeration from the FDI APIs
    /// <see cref="CommProtocolEnum"/> enumeration. 
    /// </summary>
    public class ProtocolResolver
    {
        /// <summary>
        /// Static and read-only, shared by all instances; it is only read after construction, so
        /// lookups need no locking. Host values not listed here have no native counterpart.
        /// </summary>
        private static readonly Dictionary<CommProtocolEnum, EddWrapper.Interop.CommProtocol> Protocols = new Dictionary<CommProtocolEnum, EddWrapper.Interop.CommProtocol>() 
        { 
            { CommProtocolEnum.Bsc, EddWrapper.Interop.CommProtocol.Bsc },
            { CommProtocolEnum.Isa100, EddWrapper.Interop.CommProtocol.Isa100 },
            { CommProtocolEnum.Hart, EddWrapper.Interop.CommProtocol.Hart },
            { CommProtocolEnum.UserDefined, EddWrapper.Interop.CommProtocol.UserDefined },
            { CommProtocolEnum.Generic, EddWrapper.Interop.CommProtocol.Generic },
            { CommProtocolEnum.PpHdlc, EddWrapper.Interop.CommProtocol.PpHdlc },
            { CommProtocolEnum.FF, EddWrapper.Interop.CommProtocol.FF }
        };

        /// <summary>
        /// Resolves the passed <see cref="CommProtocolEnum"/> into the wrapper's native value.
        /// </summary>
        /// <param name="protocol"><see cref="CommProtocolEnum"/> Host value to pass to wrapper.</param>
        /// <returns><see cref="EddWrapper.Interop.CommProtocol"/> Protocol to use with wrapper.</returns>
        public EddWrapper.Interop.CommProtocol ResolveProtocol(CommProtocolEnum protocol)
        {
            // An unmapped protocol throws KeyNotFoundException naming the value instead of falling
            // back to a default such as Generic.
            if (!Protocols.TryGetValue(protocol, out EddWrapper.Interop.CommProtocol result))
                throw new KeyNotFoundException(string.Format("Protocol {0} not found", protocol));

            return result;
        }
    }
}
