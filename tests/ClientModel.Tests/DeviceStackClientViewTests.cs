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
    /// <summary>PT-301's other views, the host's device template and PT-101's defaults, through the model factory DeviceHost's client start builds.</summary>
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
        public void HistoricEditView_GetValue_ReadsTheHostsHistoryNotTheDevice()
        {
            // message (0x4019) as the host's history of PT-301 holds it; the device answers its own
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4019) });
            _stack.Stack.History.GetDevice(DeviceStackFixture.Hart.SystemIdentification).Store(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key), "KEPT IN HISTORY");

            // the view the Historic screen's handler asks for (089's view for ViewDataSource.Historic, locked for edit)
            var view = _stack.Models.Create<IHistoricEditView, HistoricSpecifier>(new HistoricSpecifier(DeviceStackFixture.Hart.SystemIdentification), new DeviceModelContext());
            var message = view.GetParameter("message");
            Assert.True(message.Status.IsSuccessful, message.Status.Describe());
            var value = message.Data.GetValue(0);

            Assert.True(value.Status.IsSuccessful, value.Status.Describe());
            Assert.Equal("KEPT IN HISTORY", ((string)Assert.IsType<Value>(value.Data).Data).TrimEnd());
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
        public void TemplateView_ValueTheStoreDoesNotHold_AnswersItsDefaultOrAFailingStatus()
        {
            var view = _stack.Models.Create<ITemplateView, TemplateSpecifier>(new TemplateSpecifier(new SystemId("HART-TEMPLATE")), new DeviceModelContext());

            // pv_unit: the description's default=12 (kPa)
            var unit = view.GetParameter("pv_unit").Data.GetValue(0);
            Assert.True(unit.Status.IsSuccessful, unit.Status.Describe());
            Assert.Equal(12u, System.Convert.ToUInt32(Assert.IsType<Value>(unit.Data).Data));
            // the range values have no default=, and the range of each names the other: their fallback defaults depend on
            // each other, and the read fails with a status rather than an exception
            foreach (var name in new[] { "upper_range_value", "lower_range_value" })
            {
                var range = view.GetParameter(name).Data.GetValue(0);
                Assert.False(range.Status.IsSuccessful);
                Assert.Contains("UnableToGetValue", range.Status.Describe());
            }
        }

        [Fact]
        public void FfParameterTheDeviceDoesNotAnswer_DefaultsToItsFirstEnumerationValue()
        {
            // PT-101's __restart as the device view offers it, without its block: the device read fails and the engine's
            // fallback default of an enumerated variable, its first enumeration value (1, Run), answers
            var view = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-101")), new DeviceModelContext());
            var restart = view.GetParameter("__restart").Data.GetValue(0);

            Assert.True(restart.Status.IsSuccessful, restart.Status.Describe());
            Assert.Equal(1u, System.Convert.ToUInt32(Assert.IsType<Value>(restart.Data).Data));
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
