/*
 * Holds the parameters of a request for one source value: system, item reference, priority, call
 * context and a flag for attempting a CccService read. The constructor throws
 * ArgumentNullException for a null system or reference, but does not check the context.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public class GetSourceValueSpecifier
    {
        public SystemId SystemId { get; private set; }
        public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }
        public CallHandleContext Context { get; }
        public uint Priority { get; private set; }
        public bool ShouldTryAndReadFromCccService { get; private set; }

        /// <summary>
        /// Omitting the last argument sets the read flag to true; the private setters leave every
        /// value fixed after construction.
        /// </summary>
        public GetSourceValueSpecifier(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, uint priority, CallHandleContext context, bool shouldTryAndReadFromCccService = true)
        {
            if (systemId == null)
            {
                throw new ArgumentNullException(nameof(systemId));
            }
            if (referenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(referenceIdentifier));
            }

            SystemId = systemId;
            ReferenceIdentifier = referenceIdentifier;
            Context = context;

            Priority = priority;
            ShouldTryAndReadFromCccService = shouldTryAndReadFromCccService;
        }
    }
}
