using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>PT-301's other views through the model factory DeviceHost's client start builds.</summary>
    [Collection("Device stack")]
    public class DeviceStackClientViewTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackClientViewTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public void OfflineView_GetValue_ReadsTheHostsStoredConfiguration()
        {
            // message (0x4019) as the host's device repository holds it, e.g. after an upload
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4019) });
            _stack.Stack.OfflineDevices.GetDevice(DeviceStackFixture.Hart.SystemIdentification).Store(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key), "STORED IN THE HOST");

            var view = _stack.Models.Create<IOfflineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());
            var message = view.GetParameter("message");
            Assert.True(message.Status.IsSuccessful, message.Status.Describe());
            var value = message.Data.GetValue(0);

            Assert.True(value.Status.IsSuccessful, value.Status.Describe());
            Assert.Equal("STORED IN THE HOST", ((string)Assert.IsType<Value>(value.Data).Data).TrimEnd());
        }
    }
}
