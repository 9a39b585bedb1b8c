/*
 * Identifies which request to cancel by handing device, call context and request id to
 * SpecifierBase.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.Interfaces
{
    public class CancelRequestSpecifier : SpecifierBase
    {
        /// <summary>
        /// A null dev or context makes the base constructor throw ArgumentNullException.
        /// </summary>
        public CancelRequestSpecifier(SystemId dev, CallContext context, System.Guid requestId) : base(dev, context, requestId)
        {
        }
    }
}
