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
        /// The reads the proof-test UIP (083) makes: TEXT of an enumerated parameter gives its label (an EnumeratedList
        /// value, which 083's ReadResults shows as an EUInfo's display name), INPUT of a number the number, and a
        /// LocalValue subscription publishes the value.
        /// </summary>
        [Fact]
        public void UipReadKinds_TextGivesTheLabel_InputTheNumber_LocalValueSubscriptionPublishes()
        {
            var read = Call(cb => Model.BeginRead(new FdiList<Fdi.DeviceAccess.ReadSpecifier>
            {
                new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier("/ParameterSet/pv_unit", true), AttributeType.TEXT),
                new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier("/ParameterSet/pressure", true), AttributeType.INPUT),
            }, false, 0, cb, null), Model.EndRead);
            Assert.Equal(StatusCode.Good, read[0].StatusCode);
            Assert.Equal(DataType.EnumeratedList, read[0].Value.DataType);
            Assert.Equal("kPa", ((EUInfo)read[0].Value.Value).DisplayName.Text);
            Assert.Equal(StatusCode.Good, read[1].StatusCode);
            Assert.InRange(Convert.ToDouble(read[1].Value.Value), 45.0, 55.0);

            var changes = new BlockingCollection<ChangeNotificationData>();
            var subscriptionId = Call(cb => Model.BeginCreateSubscription(1000, (id, values) => { foreach (var value in values) changes.Add(value); }, cb, null), Model.EndCreateSubscription);
            var subscribed = Call(cb => Model.BeginSubscribe(subscriptionId, new FdiList<MonitoredItemSpecifier> { new MonitoredItemSpecifier(new NodeSpecifier("/ParameterSet/pressure", true), AttributeType.LocalValue, 3, 1000) }, false, cb, null), Model.EndSubscribe);
            Assert.Equal(StatusCode.Good, Assert.Single(subscribed).ResultCode);
            Assert.True(changes.TryTake(out var change, UipStackFixture.Timeout), "nothing published: " + string.Join(Environment.NewLine, _stack.Trace.Lines.ToArray()));
            Assert.Equal(3u, change.ClientHandle);
            Assert.InRange(Convert.ToDouble(change.Value.Value), 45.0, 55.0);
        }
    }
}
