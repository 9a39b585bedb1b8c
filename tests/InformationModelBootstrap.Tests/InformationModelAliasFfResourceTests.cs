using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// The alias nodes (046) as 047 registers them, through the ActivityManager of DeviceHost's started stack, called as
    /// the client (005) calls it: a top-level alias's RelativeBrowsePath, joined to the view's path, reaches the menu; the
    /// FF device's view and blocks, resource menus and units, called the same way.
    /// </summary>
    [Collection(InformationModelStackCollection.Name)]
    public class InformationModelAliasFfResourceTests
    {
        private const string Pt301Online = "/Objects/DeviceSet/PT-301/Online/NonEdit";
        private const string Pt101Online = "/Objects/DeviceSet/PT-101/Online/NonEdit";
        private static readonly SystemId Pt101 = new SystemId("PT-101");
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly IActivityManager _manager;

        public InformationModelAliasFfResourceTests(InformationModelStack im)
        {
            _manager = im.Manager;
        }

        [Fact]
        public void TopLevelAliases_OfTheHartDevice_LeadThroughTheirRelativeBrowsePathToTheMenusVariables()
        {
            var aliases = Browse(Pt301Online, new TargetFilter(new TopLevelFgAliasType()), Pt301);
            Assert.Equal(new[] { "Configure", "ProcessVariables", "Diagnostics" }, aliases);

            var path = (string)Read(Pt301Online + "/ProcessVariables", Pt301, "RelativeBrowsePath")["RelativeBrowsePath"];
            Assert.Equal("process_variables_root_menu", path);
            Assert.Equal("device_root_menu", Read(Pt301Online + "/Configure", Pt301, "RelativeBrowsePath")["RelativeBrowsePath"]);

            var pv = Read(Pt301Online + "/" + path + "/pressure", Pt301, "Value", "Label");
            Assert.IsType<Value>(pv["Value"]);
            Assert.False(string.IsNullOrEmpty((string)pv["Label"]));
        }

        /// <summary>
        /// The FF device PT-101 (DeviceHost's settings, with its Block elements): a device node of the device set, whose
        /// online view serves the parameters the configuration engine gives for the device's description, with their labels.
        /// </summary>
        [Fact]
        public void TheFfDevice_IsADeviceOfTheDeviceSet_AndItsViewBrowsesTheDescriptionsParameters()
        {
            BrowseResult devices = Call((cb, s) => _manager.BeginBrowse(new BrowseSpecifier(_manager.RootNodeId, "/Objects/DeviceSet", Context, new TargetFilter(new DeviceType()),
                new SystemId(Constants.RootSystemId)), cb, s), _manager.EndBrowse);
            Assert.Contains(devices.References, r => r.Target.BrowseName == "PT-101");

            var parameters = Browse(Pt101Online + "/ParameterSet", new TargetFilter(new VariableType()), Pt101);
            Assert.Contains("__st_rev", parameters);
            Assert.Contains("__restart", parameters);
            Assert.Equal("Restart", Read(Pt101Online + "/ParameterSet/__restart", Pt101, "Label")["Label"]);
        }

        /// <summary>
        /// PT-301's resource file (DeviceHost's hart_device.resources.xml) has one CONFIG display: the device's view offers
        /// the resource configure menu, and the Value of its UID is the display's layout built from the file, its
        /// parameter translated by the configuration engine.
        /// </summary>
        [Fact]
        public void Read_TheUidOfTheResourceConfigureMenu_GivesTheResourceFilesDisplayAsLayoutXml()
        {
            Assert.Contains("ResourceConfigureMenu", Browse(Pt301Online, new TargetFilter(new TopLevelFunctionalGroupType()), Pt301));

            var uid = Read(Pt301Online + "/ResourceConfigureMenu/UID", Pt301, "Value");

            var page = XElement.Parse(uid["Value"].ToString()).Element("Window").Element("Items").Element("Page");
            Assert.Equal("Range setup", page.Element("Label").Value);
            Assert.Equal("Sensor range", page.Element("Items").Element("ConstantItem").Descendants("string").Single().Value);
            var parameter = page.Element("Items").Element("Parameter");
            Assert.NotNull(parameter.Attribute("NodeId"));
            Assert.Equal("Float", parameter.Element("VariableType").Value);
        }

        /// <summary>
        /// Resource menus follow the categories of the file's display IDs (PT-301's has a CONFIG display only), and a
        /// device whose host has no resource file (PT-101) gets none.
        /// </summary>
        [Fact]
        public void ResourceMenus_AreOfferedOnlyForTheCategoriesTheDevicesResourceFileHas()
        {
            var hart = Browse(Pt301Online, new TargetFilter(new TopLevelFunctionalGroupType()), Pt301);
            Assert.Equal(new[] { "ResourceConfigureMenu" }, hart.Where(m => m.StartsWith("Resource")));

            Assert.DoesNotContain(Browse(Pt101Online, new TargetFilter(new TopLevelFunctionalGroupType()), Pt101), m => m.StartsWith("Resource"));
        }

        /// <summary>
        /// PT-101's block set lists the description's two blocks as block nodes (the engine answers for them with block
        /// references), and a block's parameter set browses the parameters the description gives that block (the
        /// analog input has no RESTART; its octet-string TAG_DESC is among them).
        /// </summary>
        [Fact]
        public void TheFfBlockSet_ListsTheDevicesBlocks_AndABlockBrowsesItsParameters()
        {
            var blocks = Browse(Pt101Online + "/Blocks", new TargetFilter(new BlockType()), Pt101);
            Assert.Equal(new[] { "resource_block_0", "analog_input_block_0" }, blocks);

            var parameters = Browse(Pt101Online + "/Blocks/analog_input_block_0/ParameterSet", new TargetFilter(new VariableType()), Pt101);
            Assert.Contains("__st_rev", parameters);
            Assert.Contains("__alert_key", parameters);
            Assert.Contains("__tag_desc", parameters);
            Assert.DoesNotContain("__restart", parameters);
        }

        /// <summary>The PV's Units attribute is the unit its description names (unit=kPa).</summary>
        [Fact]
        public void Read_ThePvsUnits_GivesTheUnitItsDescriptionNames()
        {
            var units = Read(Pt301Online + "/process_variables_root_menu/pressure", Pt301, "Units");

            Assert.Equal("kPa", Assert.IsType<ArithmeticUnits>(units["Units"]).Value);
        }

        private List<string> Browse(string path, IFilter filter, SystemId systemId)
        {
            BrowseResult result = Call((cb, s) => _manager.BeginBrowse(new BrowseSpecifier(_manager.RootNodeId, path, Context, filter, systemId), cb, s), _manager.EndBrowse);
            Assert.True(result.Status.IsSuccessful, path + ": " + result.Status.StatusData);
            return result.References.Select(r => r.Target.BrowseName).ToList();
        }

        private Dictionary<string, object> Read(string path, SystemId systemId, params string[] attributes)
        {
            ReadResult result = Call((cb, s) => _manager.BeginRead(new ReadSpecifier(_manager.RootNodeId, path, attributes, Context, systemId), cb, s), _manager.EndRead);
            Assert.True(result.Status.IsSuccessful, path + ": " + result.Status.StatusData);
            Assert.All(result.AttributeReadResults, r => Assert.True(r.Status.IsSuccessful, r.AttributeName + ": " + r.Status.StatusData));
            return result.AttributeReadResults.ToDictionary(r => r.AttributeName, r => r.AttributeValue);
        }

        private static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            IAsyncResult pending = begin(_ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the call did not complete");
            return end(pending);
        }
    }
}
