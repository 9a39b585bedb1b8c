/*
 * Pairs a required CancellationTokenSource with an arbitrary caller state object; both are set
 * once in the constructor and read-only afterwards.
 */
using System;
using System.Threading;

namespace Velledex.UIPHosting
{
    public class CancelTokenSource
    {
        public object State { get; private set; }
        public CancellationTokenSource CancellationTokenSource { get; private set; }

        public CancelTokenSource(CancellationTokenSource cancellationTokenSource, object state)
        {
            // Only the source is checked; a null state is accepted.
            if (cancellationTokenSource == null) throw new ArgumentNullException("cancellationTokenSource");

            State = state;
            CancellationTokenSource = cancellationTokenSource;
        }
    }
}
