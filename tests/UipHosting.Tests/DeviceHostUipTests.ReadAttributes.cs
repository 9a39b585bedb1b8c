using System;
using System.Collections.Concurrent;
using System.Linq;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Xunit;

namespace UipHosting.Tests
{
    public partial class DeviceHostUipTests
    {
        /// <summary>
        /// The reads the proof-test UIP (083) makes on LT-2140: TEXT of currOutMode gives its label (an EnumeratedList
        /// value, which 083's ReadResults shows as an EUInfo's display name), INPUT of a level its number, and the
        /// LocalValue subscription of loopCurrent publishes the loop current (off: 4 mA in the 4 mA off - 20 mA on mode).
        /// </summary>
        [Fact]
        public void UipReadKinds_TextGivesTheLabel_InputTheNumber_LocalValueSubscriptionPublishes()
        {
            var read = Call(cb => LevelDetector.BeginRead(new FdiList<Fdi.DeviceAccess.ReadSpecifier>
            {
                new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier("/ParameterSet/currOutMode", true), AttributeType.TEXT),
                new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier("/ParameterSet/high_alarm_level", true), AttributeType.INPUT),
            }, false, 0, cb, null), LevelDetector.EndRead);
            Assert.Equal(StatusCode.Good, read[0].StatusCode);
            Assert.Equal(DataType.EnumeratedList, read[0].Value.DataType);
            Assert.Equal("4 mA Off - 20 mA On", ((EUInfo)read[0].Value.Value).DisplayName.Text);
            Assert.Equal(StatusCode.Good, read[1].StatusCode);
            Assert.Equal(22.5, Convert.ToDouble(read[1].Value.Value));

            var changes = new BlockingCollection<ChangeNotificationData>();
            var subscriptionId = Call(cb => LevelDetector.BeginCreateSubscription(1000, (id, values) => { foreach (var value in values) changes.Add(value); }, cb, null), LevelDetector.EndCreateSubscription);
            var subscribed = Call(cb => LevelDetector.BeginSubscribe(subscriptionId, new FdiList<MonitoredItemSpecifier> { new MonitoredItemSpecifier(new NodeSpecifier("/ParameterSet/loopCurrent", true), AttributeType.LocalValue, 3, 1000) }, false, cb, null), LevelDetector.EndSubscribe);
            Assert.Equal(StatusCode.Good, Assert.Single(subscribed).ResultCode);
            Assert.True(changes.TryTake(out var change, UipStackFixture.Timeout), "nothing published: " + string.Join(Environment.NewLine, _stack.Trace.Lines.ToArray()));
            Assert.Equal(3u, change.ClientHandle);
            Assert.Equal(4.0, Convert.ToDouble(change.Value.Value));
        }
    }
}
