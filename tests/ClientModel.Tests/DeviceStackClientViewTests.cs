using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>PT-301's other views, and the host's device template, through the model factory DeviceHost's client start builds.</summary>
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

        [Fact]
        public void TemplateView_BrowsesItsMenusAndReadsTheHostsTemplateValues()
        {
            // the settings' template HART-TEMPLATE, its message (0x4019) as the host keeps it
            var template = new SystemId("HART-TEMPLATE");
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4019) });
            _stack.Stack.Templates.GetDevice(template).Store(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key), "TEMPLATE MESSAGE");

            var view = _stack.Models.Create<ITemplateView, TemplateSpecifier>(new TemplateSpecifier(template), new DeviceModelContext());
            var menus = view.GetTopLevelFunctionalGroups();
            Assert.True(menus.Status.IsSuccessful, menus.Status.Describe());
            Assert.Contains("device_root_menu", menus.ItemsList.Select(m => m.Data.BrowseName));
            var message = view.GetParameter("message");
            Assert.True(message.Status.IsSuccessful, message.Status.Describe());
            var value = message.Data.GetValue(0);

            Assert.True(value.Status.IsSuccessful, value.Status.Describe());
            Assert.Equal("TEMPLATE MESSAGE", ((string)Assert.IsType<Value>(value.Data).Data).TrimEnd());
        }

        [Fact]
        public void TemplateView_OfADeviceNotATemplate_IsRefused()
        {
            // the template set lists only the host's templates: a device's system id has no template node, the view's
            // initialization fails and the factory refuses the model
            Assert.Throws<ModelCreationException>(() =>
                _stack.Models.Create<ITemplateView, TemplateSpecifier>(new TemplateSpecifier(DeviceStackFixture.Hart.SystemIdentification), new DeviceModelContext()));
        }
    }
}
