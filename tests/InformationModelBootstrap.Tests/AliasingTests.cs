/*
 * Tests the aliasing pieces on their own. MenuMappingResolver routes a purpose name to the single
 * strategy registered for it, and TopLevelFgAliasReferenceProvider reports a browse name it does
 * not own as not found. AliasAttributeProvider reads back the relative browse path stored in a
 * node's data. HostResolver registers one strategy per purpose, each naming one of the menus in
 * HartMenus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;
using Constants = Velledex.CCS.InformationModel.Aliasing.Constants;

namespace InformationModelBootstrap.Tests
{
    public class AliasingTests
    {
        /// <summary>
        /// These candidate menus are passed to every lookup.
        /// </summary>
        private static readonly string[] HartMenus = { "device_root_menu", "process_variables_root_menu", "diagnostic_root_menu" };

        private static MenuMappingResolver HostResolver() => new MenuMappingResolver(new IMenuMappingStrategy[]
        {
            new MenuMappingStrategy(Constants.ConfigurePurpose, "device_root_menu"),
            new MenuMappingStrategy(Constants.ProcessVariablesPurpose, "process_variables_root_menu"),
            new MenuMappingStrategy(Constants.DiagnosticsPurpose, "diagnostic_root_menu")
        });

        [Fact]
        public void MenuMappingResolver_RoutesEachPurposeToItsOwnStrategy()
        {
            var resolver = HostResolver();
            var device = new SystemId("PT-301");

            // Lookups use the plain strings Configure, ProcessVariables and Diagnostics, so these
            // must equal the Constants values the strategies were registered under.
            Assert.Equal("device_root_menu", resolver.GetOverridingMenu(device, null, "Configure", HartMenus));
            Assert.Equal("process_variables_root_menu", resolver.GetOverridingMenu(device, null, "ProcessVariables", HartMenus));
            Assert.Equal("diagnostic_root_menu", resolver.GetOverridingMenu(device, null, "Diagnostics", HartMenus));
        }

        [Fact]
        public void MenuMappingResolver_PurposeWithoutStrategyThrows_AndTwoStrategiesForOnePurposeAreRefused()
        {
            // An unregistered purpose raises the lookup's KeyNotFoundException instead of
            // returning a status.
            Assert.Throws<KeyNotFoundException>(() => HostResolver().GetOverridingMenu(new SystemId("PT-301"), null, "Maintenance", HartMenus));
            // Purposes are unique keys, so registering Configure twice fails in the constructor.
            Assert.Throws<ArgumentException>(() => new MenuMappingResolver(new IMenuMappingStrategy[]
            {
                new MenuMappingStrategy("Configure", "device_root_menu"),
                new MenuMappingStrategy("Configure", "diagnostic_root_menu")
            }));
        }

        [Fact]
        public void TopLevelFgAlias_AnyOtherBrowseNameIsNotFound_SoOtherProvidersAreAsked()
        {
            var provider = new TopLevelFgAliasReferenceProvider(HostResolver());

            // The browse name passed here is a menu name, not one of this provider's own names.
            var status = provider.TryGetReferenceInfo(null, "device_root_menu", null, out var referenceInfo);

            // A failed status with BrowseNameNotFound and a null out value, rather than an
            // exception, is what lets other providers be asked.
            Assert.False(status.IsSuccessful);
            Assert.Equal(StatusCodes.InformationModelStatus.BrowseNameNotFound, status.StatusData);
            Assert.Null(referenceInfo);
        }

        [Fact]
        public void AliasAttributeProvider_ReadsTheRelativeBrowsePathTheReferenceProviderPutInTheNodeData()
        {
            // The relative path is stored under RelativeBrowsePathKey, the same key the reference
            // provider writes in the critical-parameter tests.
            var node = new VariableAliasNode(
                new NodeData { NodeId = new NodeId("7"), BrowseName = "0", BrowsePath = "/Objects/DeviceSet/PT-301/0", TypeDefinition = new VariableAliasType(),
                               Data = new Dictionary<string, object> { { "RelativeBrowsePathKey", "Configure/range_menu/pv_unit" } } },
                null, new ReferenceProviderManager(), null);
            var provider = new AliasAttributeProvider();
            var context = new CallContext(new UserContext("test"), "en", 0, "alias");

            // Begin and End are paired directly, with no callback or state.
            var results = provider.EndReadAttributes(provider.BeginReadAttributes(
                new InternalReadSpecifier(node, new[] { "RelativeBrowsePath" }, context, new SystemId("PT-301"), null), null, null)).ToList();

            Assert.Single(results);
            Assert.Equal("RelativeBrowsePath", results[0].AttributeName);
            Assert.True(results[0].Status.IsSuccessful);
            Assert.Equal("Configure/range_menu/pv_unit", results[0].AttributeValue);
            // Requesting any attribute other than RelativeBrowsePath makes BeginReadAttributes
            // throw ArgumentException, even when the supported one is also requested.
            Assert.Throws<ArgumentException>(() => provider.BeginReadAttributes(
                new InternalReadSpecifier(node, new[] { "RelativeBrowsePath", "Label" }, context, new SystemId("PT-301"), null), null, null));
        }
    }
}
