/*
 * Groups an AsyncRefIdPair, a sequence of ResultPair entries and a CallHandleContext into one
 * object whose properties are set only by the constructor.
 */
#nullable disable
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

public class DeviceResultBatch
{
    public AsyncRefIdPair ResultSet { get; private set; }

    public IEnumerable<ResultPair> ResultPairs { get; private set; }

    public CallHandleContext Context { get; private set; }

    public DeviceResultBatch(
      AsyncRefIdPair asyncResultsAndRefIds,
      IEnumerable<ResultPair> resultPairs,
      CallHandleContext context)
    {
        // The first two arguments are required and throw ArgumentNullException when null, while
        // context may be null and is stored exactly as given.
        if (asyncResultsAndRefIds == null)
          throw new System.ArgumentNullException(nameof (asyncResultsAndRefIds));
        if (resultPairs == null)
          throw new System.ArgumentNullException("deviceRequest");
        this.ResultSet = asyncResultsAndRefIds;
        this.ResultPairs = resultPairs;
        this.Context = context;
    }
}
