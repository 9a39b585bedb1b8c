using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

/// <summary>
/// Holds a request together with its call context and results.
/// </summary>
public interface IRequestContext
{
    AsyncRefIdPair Request { get; }

    /// <summary>
    /// Results are added one at a time and read back together through GetAsyncResults.
    /// </summary>
    void AddAsyncResult(ResultPair resultPair);

    IEnumerable<ResultPair> GetAsyncResults();

    CallHandleContext Context { get; }
}
