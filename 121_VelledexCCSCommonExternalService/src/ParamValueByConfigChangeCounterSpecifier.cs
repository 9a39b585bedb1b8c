/*
 * Carries the input to GetParameterLastValue: a system id, a parameter reference id, the caller's
 * current counter value and a call context. The constructor rejects a null system or parameter id
 * but accepts a null context.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService
{
    public class ParamValueByConfigChangeCounterSpecifier : ISpecifier
    {
        public ParamValueByConfigChangeCounterSpecifier(SystemId systemId, IdedValueItemReferenceIdentifier parameterRefId, uint currentConfigChangeCounterValue, CallContext context)
        {
            if (systemId == null) throw new ArgumentNullException("systemId");
            if (parameterRefId == null) throw new ArgumentNullException("parameterRefId");

            SystemId = systemId;
            ParameterRefId = parameterRefId;
            // A uint cannot be negative; zero is stored like any other value.
            CurrentConfigChangeCounterValue = currentConfigChangeCounterValue;
            _context = context;
        }

        public SystemId SystemId { get; private set; }

        public IdedValueItemReferenceIdentifier ParameterRefId { get; private set; }

        public uint CurrentConfigChangeCounterValue { get; private set; }

        /// <summary>
        /// Context is the only member backed by a readonly field, so it cannot be reassigned even
        /// inside the class.
        /// </summary>
        public CallContext Context
        {
            get { return _context; }
        }
        private readonly CallContext _context;
    }
}
