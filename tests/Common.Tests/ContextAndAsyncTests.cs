/*
 * Tests call contexts and the AsyncResult Begin/End pattern. BeginDescribe returns an AsyncResult
 * at once and completes it later on a pool thread, either with the context's text or, for the user
 * named blocked, with an exception. EndDescribe waits through EndInvoke and returns the text or
 * rethrows the exception. Other tests check that a result completes only once, and that contexts
 * compare by user and language while keeping a stack of trace ids.
 */
using System;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Xunit;

namespace Common.Tests
{
    public class ContextAndAsyncTests
    {
        // A Begin/End pair in the style the parts write them: the work runs on another thread and completes the AsyncResult.
        private static IAsyncResult BeginDescribe(CallContext context, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<string>(callback, state);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The delay makes the result complete after Begin has returned, so EndDescribe
                // really has to wait.
                Thread.Sleep(50);
                if (context.UserContext.IsEqual(new NamedUser("blocked")))
                {
                    result.SetAsCompleted(null, new UnauthorizedAccessException("blocked user"), false);
                    return;
                }

                // Passing false records that completion happened on another thread, which the
                // first test asserts.
                result.SetAsCompleted(context.ToString(), null, false);
            });
            return result;
        }

        private static string EndDescribe(IAsyncResult asyncResult)
        {
            return ((AsyncResult<string>)asyncResult).EndInvoke();
        }

        [Fact]
        public void DefaultCallContextReachesTheCalleeAndTheResultComesBack()
        {
            var context = new DefaultCallContext(new NamedUser("operator"), "refresh");
            var callbackSawCompletion = new ManualResetEventSlim(false);
            object callbackState = null;

            var asyncResult = BeginDescribe(context, ar => { callbackState = ar.AsyncState; if (ar.IsCompleted) callbackSawCompletion.Set(); }, "state-1");
            var text = EndDescribe(asyncResult);

            // The text names the default context with its trace name and a 36-character id of hex
            // digits and dashes, followed by its language and number.
            Assert.Matches(@"^\[Default:\[refresh\]:[0-9a-f-]{36}\] - \[\|en\|, 2147483647\]$", text);
            Assert.True(asyncResult.IsCompleted);
            Assert.False(asyncResult.CompletedSynchronously);
            // The callback may run after EndDescribe has returned, so the test waits for its
            // signal rather than checking at once.
            Assert.True(callbackSawCompletion.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("state-1", callbackState);
        }

        [Fact]
        public void TheCalleesExceptionIsRethrownByEndInvoke()
        {
            var context = new DefaultCallContext(new NamedUser("blocked"), "refresh");

            var ex = Assert.Throws<UnauthorizedAccessException>(() => EndDescribe(BeginDescribe(context, null, null)));
            Assert.Equal("blocked user", ex.Message);
        }

        [Fact]
        public void AResultCompletesOnlyOnce()
        {
            var result = new AsyncResult<int>(null, null);
            result.SetAsCompleted(7, null, true);

            // The second completion is refused, and the first, synchronous one stands.
            Assert.Throws<InvalidOperationException>(() => result.SetAsCompleted(8, null, true));
            Assert.True(result.CompletedSynchronously);
        }

        [Fact]
        public void ContextsAreEqualByUserAndLanguageOnly()
        {
            var a = new CallContext(new NamedUser("u"), "|EN|", 5, "trace-a");
            var b = new DefaultCallContext(new NamedUser("u"), "other");

            // The contexts are equal although their trace ids and numbers differ; the default
            // context's language is "|en|" while a's is "|EN|", so the language comparison ignores
            // case.
            Assert.True(a.Equals(b));
            Assert.False(a.Equals(new DefaultCallContext(new NamedUser("v"), "other")));
            // An empty language is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new CallContext(new NamedUser("u"), "", 1, "t"));

            a.Push("inner");
            Assert.Equal(new[] { "trace-a", "inner" }, a.GetTraceIds());
            a.Pop();
            // Only two ids were on the stack, so the third Pop finds it empty and does not throw.
            a.Pop();
            a.Pop();
            Assert.Empty(a.GetTraceIds());
        }
    }
}
