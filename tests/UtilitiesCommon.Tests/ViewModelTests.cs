using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.ViewModels;
using Xunit;

namespace UtilitiesCommon.Tests
{
    public class ViewModelTests
    {
        /// <summary>Properties set in the three forms the parts use.</summary>
        private sealed class NodeViewModel : BaseViewModel
        {
            private string label;
            private int count;
            private bool isEnabled;

            public string Label { get => label; set => RaiseAndSetIfChanged(nameof(Label), ref label, value); }

            public int Count { get => count; set => RaiseAndSetIfChanged(() => Count, ref count, value); }

            public bool IsEnabled { get => isEnabled; set => RaiseAndSetIfChanged(ref isEnabled, value); }

            public string Tag { get => label; set => RaiseAndSetIfChanged(Nameof.Property(() => Tag), ref label, value); }

            public void Queue(object argument, Action<DoWorkEventArgs> doWork, Action<RunWorkerCompletedEventArgs> completed) => QueueWork(argument, doWork, completed);
        }

        [Fact]
        public void RaiseAndSetIfChangedStoresAndNotifiesOnlyOnAChange()
        {
            var vm = new NodeViewModel();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            vm.Label = "PT-301";
            vm.Label = "PT-301";
            vm.Count = 3;
            vm.Count = 3;
            vm.IsEnabled = true;
            vm.IsEnabled = true;
            vm.Tag = "LT-301";
            vm.Label = null;

            Assert.Equal(new[] { "Label", "Count", "IsEnabled", "Tag", "Label" }, raised);
            Assert.Null(vm.Label);
            Assert.Equal(3, vm.Count);
            Assert.True(vm.IsEnabled);
        }

        [Fact]
        public void QueuedWorkRunsInTheBackgroundAndHandsItsOutcomeToTheCallback()
        {
            var vm = new NodeViewModel();
            var completed = new ManualResetEventSlim();
            int workThread = 0;
            RunWorkerCompletedEventArgs outcome = null;
            vm.Queue(21, e => { workThread = Thread.CurrentThread.ManagedThreadId; e.Result = (int)e.Argument * 2; }, e => { outcome = e; completed.Set(); });
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(42, outcome.Result);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workThread);

            completed.Reset();
            vm.Queue(null, e => throw new InvalidOperationException("failed"), e => { outcome = e; completed.Set(); });
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            Assert.IsType<InvalidOperationException>(outcome.Error);
        }
    }
}
