/*
 * Selects one value attribute by its enum name, together with the call context; both are fixed at
 * construction.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class ValueAttributeSpecifier : ISpecifier
    {        
        public ValueAttributeNameEnum AttributeName { get; private set; }

        public Velledex.CCS.Common.Contexts.CallContext Context { get; private set; }

        /// <summary>
        /// Performs no checks, so any enum value is accepted as given, including a number cast to
        /// the enum that names no member.
        /// </summary>
        public ValueAttributeSpecifier(ValueAttributeNameEnum attributeName, CallContext context)
        {           
            this.AttributeName = attributeName;
            this.Context = context;
        }
    }
}
