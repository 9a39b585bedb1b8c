using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Protocol.Hart.ConfigChangeMonitor;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace HartRule.Tests
{
    /// <summary>
    /// The HART configuration change rule: the data source clears the device's configuration changed
    /// flag with the payload the command service gives it (command 38, whose reply carries the
    /// counter), and the monitor reports each new counter value and has the counter polled.
    /// </summary>
    public class ConfigChangeTests : IDisposable
    {
        private const uint Counter = 0x400E, Pressure = 0x4014;

        private readonly HartRig _rig = new HartRig();

        public void Dispose() => _rig.Dispose();

        private HartDeviceRequest ClearFlag(out Dictionary<uint, DdValueItem> reply)
        {
            Assert.True(_rig.Commands.TryGetPayload(out var payload));
            var request = (HartDeviceRequest)_rig.Commands.CreateSendRequest(_rig.Context, payload);
            // The simulated device answers with its status (configuration changed, 0x40) and the counter, 5.
            _rig.Commands.ParseResponseQuality(request, new HartResponseData(38, 0, 0x40, new byte[] { 0x00, 0x05 }, 0), out var entries, out _);
            reply = HartRig.ByItem(entries);
            return request;
        }

        [Fact]
        public void Clearing_the_flag_sends_command_38_whose_reply_gives_the_counter()
        {
            var data = (HartRequestData)ClearFlag(out var reply).Request;

            Assert.Equal(38, data.HartCommand);
            Assert.Empty(data.RequestData);
            Assert.Equal(_rig.Settings.MethodBuiltinCommPriority, data.Priority);
            Assert.Equal(5UL, reply[Counter].Value);
            Assert.Equal(0x40u, reply[151].Value);

            // The counter is the reference the data source reads before and after a write.
            Assert.True(_rig.Commands.TryGetPendingReferences(_rig.Context, new List<Velledex.CCS.Common.Data.ReferenceIdentifier.IdedValueItemReferenceIdentifier>(), out var counters));
            Assert.True(Assert.Single(counters).ValueAccessKeyEquals(HartRig.Variable(Counter)));
            Assert.True(_rig.Commands.IsReferenceSupported(HartRig.Variable(Counter)));
            Assert.False(_rig.Commands.IsReferenceSupported(HartRig.Variable(Pressure)));
        }

        [Fact]
        public void The_monitor_reports_a_usable_new_counter_value_and_has_the_counter_polled_once()
        {
            ClearFlag(out var reply);
            var counter = reply[Counter];
            var polls = new List<object[]>();
            var notifications = new NotificationService();
            var view = new DeviceOnlineView(_rig.Device);
            var monitor = new HartConfigChangeMonitor(_rig.Logger, _rig.Settings);
            monitor.Initialize(Stub.Of<IDynamicVariableScheduler>(c => { if (c.MethodName == "AddPollItem") polls.Add(c.Args); return null; }), _rig.Eddservice, view);

            // The counter's value as the data source reports it from the reply.
            var change = new ValueChangedEventArgs(_rig.Device);
            change.ValueList.Add(new ValueChange(HartRig.Variable(Pressure), null, "ParameterValue", new SourceValue(1.5f, new DataQuality(), DateTime.UtcNow), _rig.Context));
            change.ValueList.Add(new ValueChange(counter.ReferenceId, null, "ParameterValue", new SourceValue(counter.Value, counter.Quality, DateTime.UtcNow), _rig.Context));
            Assert.Single(monitor.HandleValueChanged(change, notifications, null, _rig.Context));

            var report = Assert.IsType<ConfigChangeCounterChangedEvent>(Assert.Single(notifications.GetReported()));
            Assert.Same(view, report.View);
            Assert.Equal(5UL, report.ParameterValue.Value);
            Assert.Equal("config_change_counter", report.ParameterValue.Name);
            var poll = Assert.Single(polls);
            Assert.True(HartRig.Variable(Counter).ValueAccessKeyEquals((Velledex.CCS.Common.Data.ReferenceIdentifier.IdedValueItemReferenceIdentifier)poll[0]));
            Assert.Equal(new object[] { _rig.Settings.ConfigurationChangeMaxAge, true, _rig.Settings.ConfigurationChangeCounterCommPriority }, poll.Skip(1));

            // A counter the device couldn't give is not a change; the counter is polled already.
            var failed = new ValueChangedEventArgs(_rig.Device);
            failed.ValueList.Add(new ValueChange(counter.ReferenceId, null, "ParameterValue", new SourceValue(new DataQuality(QualityEnum.DeviceCommunicationError), DateTime.UtcNow), _rig.Context));
            Assert.Empty(monitor.HandleValueChanged(failed, notifications, null, _rig.Context));
            Assert.Single(notifications.GetReported());
            Assert.Single(polls);
        }
    }
}
