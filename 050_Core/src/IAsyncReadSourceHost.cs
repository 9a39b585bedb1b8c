/*
 * Host contract: AddSource registers sources, and BeginReadSources with EndReadSources form a
 * Begin/End pair that returns a sequence of T.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;

public interface IAsyncReadSourceHost<T>
{
    IAsyncResult BeginReadSources(CallContext callContext, AsyncCallback callback, object state);
    IEnumerable<T> EndReadSources(IAsyncResult asyncResult);
    void AddSource(IAsyncReadSource<T> source);
}
