using System;
using System.Collections.Generic;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// This class provides object containers required to support an async call.
/// </summary>
public class DeviceRequestContext : IRequestContext
{
    #region Private Fields

    private readonly List<ResultPair> asyncResults;
    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceRequestContext"/> class.
    /// </summary>
    /// <param name="deviceRequest">The device request.</param>
    /// <param name="asyncResultRefIdPair">The first asynchronous result.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// <exception cref="System.ArgumentNullException">deviceRequest
    /// or
    /// asyncResultRefIdPair</exception>
    public DeviceRequestContext(AsyncRefIdPair deviceRequest, ResultPair asyncResultRefIdPair, CallHandleContext callHandleContext)
    {
        // Both the request and the first result are required. The call handle context is not
        // checked and may be null.
        if (deviceRequest is null)
        {
            throw new ArgumentNullException(nameof(deviceRequest));
        }

        if (asyncResultRefIdPair == null)
        {
            throw new ArgumentNullException(nameof(asyncResultRefIdPair));
        }

        this.Request = deviceRequest;

        // The list is never empty because it is created with the first result. Later results are
        // appended in the order they arrive.
        this.asyncResults = new List<ResultPair> { asyncResultRefIdPair };
        this.Context = callHandleContext;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the device request.
    /// </summary>
    public AsyncRefIdPair Request { get; private set; }

    /// <summary>
    /// Gets the call handle context.
    /// </summary>
    public CallHandleContext Context { get; private set; }
    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Adds an asynchronous result.
    /// </summary>
    /// <param name="asyncResultRefIdPair">The asynchronous result.</param>
    /// <exception cref="ArgumentNullException">asyncResultRefIdPair</exception>
    public void AddAsyncResult(ResultPair asyncResultRefIdPair)
    {
        // Null results are rejected, so callers iterating the results never see a null entry.
        // Duplicates are not checked and are stored again.
        if (asyncResultRefIdPair == null)
        {
            throw new ArgumentNullException(nameof(asyncResultRefIdPair));
        }

        this.asyncResults.Add(asyncResultRefIdPair);
    }

    /// <summary>
    /// Gets the asynchronous results.
    /// </summary>
    public IEnumerable<ResultPair> GetAsyncResults()
    {
        // This returns the live list, not a copy. Adding a result while a caller is enumerating it
        // makes that enumeration throw.
        return this.asyncResults;
    }
    #endregion
}
