/*
 * Starts the shared stack fixture and drives the ActivityManager the way a client does for device
 * PT-301: it browses the device set and menus, reads parameter attributes, writes under lock and
 * edit mode with a commit, and reads a menu's layout XML from its UID node. Every call is built
 * from the manager's RootNodeId, a browse path and a system id, and goes through Call, which
 * blocks on the Begin call's wait handle and then calls End. Browse and Read fail the test on any
 * unsuccessful status. Write and the edit-mode helpers return the status instead, so a test can
 * expect a refusal. Reads go to the NonEdit view, writes to the Edit view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// DeviceHost as it ships (DeviceHost.settings.xml), started once: the information model DeviceStack starts on its
    /// configuration engine, reached through the ActivityManager the bootstrapper publishes.
    /// </summary>
    public sealed class InformationModelStack : HostRigs.StartedDeviceStack
    {
        public InformationModelStack()
            : base("InformationModelBootstrap.Tests")
        {
        }

        /// <summary>
        /// Resolved through Stack each time it is read; the test classes read it once, in their
        /// constructors.
        /// </summary>
        public IActivityManager Manager => Stack.InformationModel.ActivityManager;
    }

    /// <summary>
    /// The jobs on the simulated HART device PT-301, each called as the client (005) calls the ActivityManager: from the
    /// root node id along a browse path, with the device's system id (the root's for the device set), a target filter
    /// for the top-level menus, lock, edit mode, write and commit for a write, and the Value of a menu's UID node for its layout.
    /// </summary>
    [Collection(InformationModelStackCollection.Name)]
    public class InformationModelStartTests
    {
        private const string Device = "/Objects/DeviceSet/PT-301";
        private const string Online = Device + "/Online/NonEdit";
        /// <summary>
        /// Writes go under Edit while reads go under NonEdit; the write test reads a value back
        /// under NonEdit after ExitEditMode.
        /// </summary>
        private const string Edit = Device + "/Online/Edit";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly IActivityManager _manager;

        public InformationModelStartTests(InformationModelStack im)
        {
            _manager = im.Manager;
        }

        [Fact]
        public void Browse_TheDeviceSet_ListsTheHostsDevices()
        {
            // The device set is browsed with the root system id and no filter, because it is not a
            // device itself.
            var devices = Browse("/Objects/DeviceSet", new NullFilter(), new SystemId(Constants.RootSystemId));

            // The names are sorted, so this check does not depend on browse order.
            Assert.Equal(new[] { "LT-2140", "PT-101", "PT-301", "TT-201" }, devices.OrderBy(n => n));
        }

        [Fact]
        public void Browse_ADevicesOnlineView_ListsItsTopLevelMenus()
        {
            // TargetFilter with TopLevelFunctionalGroupType keeps only top-level menus; Contains
            // allows other menus to be listed too.
            var menus = Browse(Online, new TargetFilter(new TopLevelFunctionalGroupType()), Pt301);

            Assert.Contains("device_root_menu", menus);
            Assert.Contains("process_variables_root_menu", menus);
            Assert.Contains("diagnostic_root_menu", menus);
        }

        [Fact]
        public void Browse_AMenu_ListsItsParameters()
        {
            var parameters = Browse(Online + "/device_root_menu", new TargetFilter(new VariableType()), Pt301);

            // Compared without sorting, so the order in which the menu lists its parameters is
            // part of what is expected.
            Assert.Equal(new[] { "tag", "descriptor", "message", "date" }, parameters);
        }

        [Fact]
        public void Read_AParameter_GivesTheDevicesValueAndItsLabel()
        {
            var values = Read(Online + "/device_root_menu/range_menu/upper_range_value", "Value", "Label");

            // The Value attribute wraps the data in a Value; Convert.ToSingle compares it as a
            // float whatever its numeric type.
            Assert.Equal(100.0f, Convert.ToSingle(((Value)values["Value"]).Data));
            Assert.Equal("Upper range value", values["Label"]);
        }

        [Fact]
        public void Write_AParameter_IsCommittedToTheDevice_AndAValueOutOfRangeIsRefused()
        {
            string message = Online + "/device_root_menu/message";
            // TrimEnd removes trailing padding from the device's string, so the comparisons below
            // look only at the text.
            string original = ((string)((Value)Read(message, "Value")["Value"]).Data).TrimEnd();
            // The device is locked first and unlocked last, in the finally block. In between, the
            // test enters edit mode, writes, and leaves edit mode.
            Assert.True(Call((cb, s) => _manager.BeginLock(new LockSpecifier(_manager.RootNodeId, Device, Context, Pt301), cb, s), _manager.EndLock).Status.IsSuccessful);
            try
            {
                Assert.True(EnterEditMode().IsSuccessful);
                // 1000 is refused for upper_range_value with WriteVariableFailure. The test then
                // expects the next write in the same edit session to succeed.
                Status refused = Write(Edit + "/device_root_menu/range_menu/upper_range_value", 1000.0f);
                Assert.False(refused.IsSuccessful);
                Assert.Equal(StatusCodes.ConfigurationStatusCode.WriteVariableFailure, refused.StatusData);
                Assert.True(Write(Edit + "/device_root_menu/message", "WRITTEN THROUGH THE IM").IsSuccessful);
                // ExitEditMode commits the session; its status data is shown if it fails.
                Status committed = ExitEditMode();
                Assert.True(committed.IsSuccessful, committed.StatusData + "");

                Assert.Equal("WRITTEN THROUGH THE IM", ((string)((Value)Read(message, "Value")["Value"]).Data).TrimEnd());
            }
            finally
            {
                // Puts the original message back in a fresh edit session, ignoring every result,
                // then unlocks, so other tests on the shared stack see the value they expect.
                EnterEditMode();
                Write(Edit + "/device_root_menu/message", original);
                ExitEditMode();
                Call((cb, s) => _manager.BeginUnlock(new UnlockSpecifier(_manager.RootNodeId, Device, Context, Pt301), cb, s), _manager.EndUnlock);
            }
        }

        /// <summary>The menu's style (window in the description) picks its UID generator; its items are written inline.</summary>
        [Fact]
        public void Read_TheUidOfAMenu_GivesItsLayoutXml()
        {
            // The UID node's Value is a string of layout XML.
            var uid = Read(Online + "/process_variables_root_menu/UID", "Value");

            // The layout is expected to have a Window element with a Label and an Items list of
            // exactly three Parameter elements, each carrying a NodeId attribute.
            var layout = XElement.Parse((string)uid["Value"]);
            var window = layout.Element("Window");
            Assert.NotNull(window);
            Assert.Equal("Process variables", window.Element("Label")?.Value);
            var parameters = window.Element("Items").Elements("Parameter").ToList();
            Assert.Equal(3, parameters.Count);
            Assert.All(parameters, p => Assert.NotNull(p.Attribute("NodeId")));
        }

        private List<string> Browse(string path, IFilter filter, SystemId systemId)
        {
            BrowseResult result = Call((cb, s) => _manager.BeginBrowse(new BrowseSpecifier(_manager.RootNodeId, path, Context, filter, systemId), cb, s), _manager.EndBrowse);
            Assert.True(result.Status.IsSuccessful, path + ": " + result.Status.StatusData);
            // Returns the targets' BrowseNames in the order the browse result lists them.
            return result.References.Select(r => r.Target.BrowseName).ToList();
        }

        /// <summary>
        /// Reads all the named attributes in one call, and fails if the whole read or any single
        /// attribute is unsuccessful. ToDictionary throws ArgumentException if the same attribute
        /// name is passed twice.
        /// </summary>
        private Dictionary<string, object> Read(string path, params string[] attributes)
        {
            ReadResult result = Call((cb, s) => _manager.BeginRead(new ReadSpecifier(_manager.RootNodeId, path, attributes, Context, Pt301), cb, s), _manager.EndRead);
            Assert.True(result.Status.IsSuccessful, path + ": " + result.Status.StatusData);
            Assert.All(result.AttributeReadResults, r => Assert.True(r.Status.IsSuccessful, r.AttributeName + ": " + r.Status.StatusData));
            return result.AttributeReadResults.ToDictionary(r => r.AttributeName, r => r.AttributeValue);
        }

        /// <summary>
        /// Always writes the "Value" attribute and returns the status without asserting on it.
        /// </summary>
        private Status Write(string path, object value) =>
            Call((cb, s) => _manager.BeginWrite(new WriteSpecifier(_manager.RootNodeId, path, "Value", value, Context, Pt301), cb, s), _manager.EndWrite).Status;

        private Status EnterEditMode() =>
            Call((cb, s) => _manager.BeginEnterEditMode(new EnterEditModeSpecifier(_manager.RootNodeId, Device, Context, Pt301), cb, s), _manager.EndEnterEditMode).Status;

        private Status ExitEditMode() =>
            Call((cb, s) => _manager.BeginExitEditMode(new ExitEditModeSpecifier(_manager.RootNodeId, Device, Context, "test", Pt301), cb, s), _manager.EndExitEditMode).Status;

        private static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            IAsyncResult pending = begin(_ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the call did not complete");
            return end(pending);
        }
    }
}
