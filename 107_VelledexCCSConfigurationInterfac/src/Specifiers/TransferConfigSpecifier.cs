/*
 * Describes a configuration transfer from a source end point to a destination, with the call
 * context and a flag for skipping pre-checks.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.TransferConfig;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class TransferConfigSpecifier : ISpecifier
    {
        /// <summary>
        /// Leaves every property at its default value, with IgnorePreChecks false, because the
        /// setters are private and nothing else assigns them.
        /// </summary>
        public TransferConfigSpecifier()
        {

        }
        /// <summary>
        /// Stores all four arguments without any checks.
        /// </summary>
        public TransferConfigSpecifier(TransferConfigEndPoint source, TransferConfigEndPoint destination,
                       CallContext context, bool ignorePreChecks)
        {
            this.Source = source;
            this.Destination = destination;
            this.Context = context;
            this.IgnorePreChecks = ignorePreChecks;
        }
        public bool IgnorePreChecks { get; private set; }

        public CallContext Context { get; private set; }

        public TransferConfigEndPoint Source { get; private set; }

        public TransferConfigEndPoint Destination { get; private set; }       
      
    }
}
