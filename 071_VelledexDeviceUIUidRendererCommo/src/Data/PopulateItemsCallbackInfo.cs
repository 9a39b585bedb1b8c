/*
 * Wraps the IAsyncResult of an asynchronous item-populating call so that it can be passed on as an
 * IPopulateItemsCallbackInfo.
 */
using System;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    public class PopulateItemsCallbackInfo : IPopulateItemsCallbackInfo
    {
        public PopulateItemsCallbackInfo(IAsyncResult ar)
        {
            // A null result is rejected here, and the private setter keeps the value fixed, so
            // AsyncResult is never null.
            if (ar == null)
                throw new ArgumentNullException("ar");

            this.AsyncResult = ar;
        }

        public IAsyncResult AsyncResult
        {
            get; private set;
        }
    }
}
