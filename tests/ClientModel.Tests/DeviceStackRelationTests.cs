/*
 * Reads the unit and refresh relations of the fixture's HART device from a fresh online view. The
 * description yields a single unit relation: its left parameter is the PV unit, and its right
 * parameters are pressure and both range values. There is no refresh relation, and that must come
 * back as a successful empty list rather than a failure.
 */
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>The unit and refresh relations of PT-301's online view through the model factory DeviceHost's client start builds.</summary>
    [Collection("Device stack")]
    public class DeviceStackRelationTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackRelationTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public void GetAllRelations_ListTheDescriptionsUnitRelationWithItsParameters_AndNoRefreshRelation()
        {
            var view = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());

            var units = view.GetAllUnitRelations();
            var refreshes = view.GetAllRefreshRelations();

            Assert.True(units.Status.IsSuccessful, units.Status.Describe());
            Assert.Equal(new[] { "pv_unit_relation" }, units.ItemsList.Select(r => r.Data.BrowseName));
            // Index 0 is the only relation, as the check above proved.
            var left = units.ItemsList[0].Data.GetLeftParameter();
            var rights = units.ItemsList[0].Data.GetAllRightParameters();
            Assert.True(left.Status.IsSuccessful, left.Status.Describe());
            Assert.Equal("PV unit", left.Data.GetAttribute("Label").Data.Value);
            Assert.True(rights.Status.IsSuccessful, rights.Status.Describe());
            // Labels are compared as a sequence, so the right parameters must come back in exactly
            // this order.
            Assert.Equal(new object[] { "Pressure", "Upper range value", "Lower range value" }, rights.ItemsList.Select(p => p.Data.GetAttribute("Label").Data.Value));
            Assert.True(refreshes.Status.IsSuccessful, refreshes.Status.Describe());
            Assert.Empty(refreshes.ItemsList);
        }
    }
}
