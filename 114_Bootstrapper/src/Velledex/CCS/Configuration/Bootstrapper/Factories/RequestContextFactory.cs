/*
 * Passes the request, result pair and call handle context unchanged into a new
 * DeviceRequestContext, and returns it as the Online alias's IRequestContext.
 */
extern alias Online;

using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class RequestContextFactory : IRequestContextFactory
    {
        public Online::IRequestContext CreateRequestContext(IReferenceRequestSource request, ResultPair asyncResultRefIdPair, CallHandleContext context)
        {
            return new DeviceRequestContext(request, asyncResultRefIdPair, context);
        }
    }
}
