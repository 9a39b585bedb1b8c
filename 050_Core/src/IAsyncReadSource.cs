/*
 * Begin/End asynchronous read contract; EndRead takes the IAsyncResult from BeginRead and returns
 * the items read.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;

public interface IAsyncReadSource<T>
{
    IAsyncResult BeginRead(CallContext callContext, AsyncCallback callback, object state);
    IEnumerable<T> EndRead(IAsyncResult asyncResult);
}
