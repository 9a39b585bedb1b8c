/*
 * Runs work through AsyncOperation: the typed form exposes the work's task and reports success
 * once it ends, and the untyped form can be disposed while its work is still waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Common.Async;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class AsyncOperationTests
    {
        [Fact]
        public void TypedWorkIsFollowedAndWorkStillRunningCanBeDisposed()
        {
            var typed = new AsyncOperation<int>(new ListLogger());
            typed.Execute(() => Task.FromResult(7));
            Assert.Equal(7, typed.Task.Result);
            Assert.True(SpinWait.SpinUntil(() => typed.IsSuccessfullyCompleted, TimeSpan.FromSeconds(10)));

            // The gate keeps the work pending until after Dispose, so disposal happens mid-run;
            // the test passes if nothing throws.
            var gate = new TaskCompletionSource<int>();
            var running = new AsyncOperation(new ListLogger());
            running.Execute(() => gate.Task);
            running.Dispose();
            gate.SetResult(0);
        }
    }
}
