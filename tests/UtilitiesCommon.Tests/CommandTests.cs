using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.Utilities.Common.Command;
using Xunit;

namespace UtilitiesCommon.Tests
{
    public class CommandTests
    {
        [Fact]
        public void AsyncCommandCannotRunAgainUntilItsTaskEndsAndTellsWhenThatChanges()
        {
            var work = new TaskCompletionSource<bool>();
            var started = new List<object>();
            var command = new CommonAsyncCommand(p => { started.Add(p); return work.Task; });
            var changed = new CountdownEvent(2);
            command.CanExecuteChanged += (s, e) => changed.Signal();

            command.Execute("save");
            Assert.False(command.CanExecute(null));
            command.Execute("again");
            work.SetResult(true);

            Assert.True(changed.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(command.CanExecute(null));
            Assert.Equal(new object[] { "save" }, started);
        }

        [Fact]
        public void AsyncCommandWithAnActionRunsItAtOnceAndAFailureLeavesItUsable()
        {
            var received = new List<object>();
            var command = new CommonAsyncCommand(p => received.Add(p));
            command.Execute(1);
            command.Execute(2);
            Assert.Equal(new object[] { 1, 2 }, received);

            var failing = new CommonAsyncCommand(p => { throw new InvalidOperationException(); });
            Assert.Throws<InvalidOperationException>(() => failing.Execute(null));
            Assert.True(failing.CanExecute(null));
        }
    }
}
