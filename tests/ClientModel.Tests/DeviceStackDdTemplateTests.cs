/*
 * Checks DD templates on the fixture's HART device: listing them, applying one and committing it,
 * and applying an unknown name. InEditMode wraps each edit job in the order the access control
 * needs: lock, enter edit mode, run the job, abort edit mode, unlock. Both releases sit in
 * finally, so a failed assertion never leaves the device locked or in edit mode for the next test.
 */
using System;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status.StatusCodes;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>The DD templates of PT-301's views through the model factory DeviceHost's client start builds.</summary>
    [Collection("Device stack")]
    public class DeviceStackDdTemplateTests : IClassFixture<DeviceStackFixture>
    {
        /// <summary>
        /// The one template the device's description offers; both listing and applying rely on this
        /// name.
        /// </summary>
        private const string Template = "range_0_to_250_kpa_template";
        private readonly DeviceStackFixture _stack;

        public DeviceStackDdTemplateTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        /// <summary>Runs the job on PT-301's edit view with the device locked and in edit mode; an edit the job leaves is dropped after it.</summary>
        private void InEditMode(Action<IOnlineDeviceEditView, IAccessControl> job)
        {
            var context = new DeviceModelContext();
            // The access control and the edit view created below share this context.
            var access = _stack.Models.Create<IAccessControl, DeviceSpecifier>(DeviceStackFixture.Hart, context);
            var locked = access.InitLock();
            Assert.True(locked.Status.IsSuccessful, locked.Status.Describe());
            try
            {
                var enter = access.EnterEditMode();
                Assert.True(enter.Status.IsSuccessful, enter.Status.Describe());
                try
                {
                    job(_stack.Models.Create<IOnlineDeviceEditView, DeviceSpecifier>(DeviceStackFixture.Hart, context), access);
                }
                finally
                {
                    // Runs even after the job has committed through ExitEditMode.
                    access.AbortEditMode();
                }
            }
            finally
            {
                access.ExitLock();
            }
        }

        [Fact]
        public void GetAllTemplates_ListsTheDescriptionsTemplate()
        {
            var view = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());

            var templates = view.GetAllTemplates();

            Assert.True(templates.Status.IsSuccessful, templates.Status.Describe());
            // Comparing the whole sequence asserts that this is the only template.
            Assert.Equal(new[] { Template }, templates.ItemsList.Select(t => t.Data.BrowseName));
        }

        [Fact]
        public void ApplyDdTemplate_InEditModeAndCommitted_WritesTheTemplatesRangeToTheDevice()
        {
            InEditMode((edit, access) =>
            {
                var applied = edit.ApplyDdTemplate(Template);

                Assert.True(applied.Status.IsSuccessful, applied.Status.Describe());
                // The edit view already shows the template's upper range before anything is
                // committed.
                Assert.Equal(250.0, Range(edit, "upper_range_value"));
                var commit = access.ExitEditMode("commit");
                Assert.True(commit.Status.IsSuccessful, commit.Status.Describe());
            });
            // A new view in a fresh context reads the values after the edit session has ended, so
            // they show what the commit wrote; the device keeps this range for later tests on the
            // fixture.
            var device = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());
            Assert.Equal(250.0, Range(device, "upper_range_value"));
            Assert.Equal(0.0, Range(device, "lower_range_value"));
        }

        private static double Range(IView view, string name)
        {
            var value = view.GetParameter(name).Data.GetValue(0);
            Assert.True(value.Status.IsSuccessful, value.Status.Describe());
            return Convert.ToDouble(Assert.IsType<Value>(value.Data).Data);
        }

        [Fact]
        public void ApplyDdTemplate_OfAnUnknownName_FailsWithTheEnginesItemNotDefined()
        {
            InEditMode((edit, _) =>
            {
                var applied = edit.ApplyDdTemplate("no_such_template");

                Assert.False(applied.Status.IsSuccessful);
                Assert.Equal(ClientStatus.ApplyDdTemplateFailed, applied.Status.StatusData);
                // Single also fails if the failure wraps more than one inner status.
                Assert.Equal(ConfigurationStatusCode.ItemNotDefined, Assert.Single(applied.Status.InnerStatuses).StatusData);
            });
        }
    }
}
