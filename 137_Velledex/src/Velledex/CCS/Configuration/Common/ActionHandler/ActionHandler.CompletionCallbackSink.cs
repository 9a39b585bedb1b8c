/*
 * Nests a private, serializable sink inside ActionHandler whose completion handler takes an async
 * result and returns without using it.
 */
using System;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        [Serializable]
        private sealed class CompletionCallbackSink
        {
            internal void OnAsyncCompleted(IAsyncResult asyncResult)
            {
            }
        }
    }
}
