using Velledex.CCS.Fdi.Core;

/// <summary>
/// Creates request contexts.
/// </summary>
public interface IRequestContextFactory
{
    /// <summary>
    /// The first result pair is supplied up front together with the request and call context.
    /// </summary>
    IRequestContext CreateRequestContext(AsyncRefIdPair request, ResultPair asyncResultRefIdPair, CallHandleContext context);
}
