/*
 * Builds a TopLevelMenuProvider over the rig's description service, device and logger, plus a
 * stubbed package service that answers only GetNonDdSpecMenus, and checks the menus it returns.
 * The rig is created per test instance and released through IDisposable, so each test starts from
 * fresh rig state.
 */
using System;
using System.Linq;
using HostRigs;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Xunit;

namespace HartRule.Tests
{
    /// <summary>The HART rule's top-level menus: the package's and the standard symbols the description defines.</summary>
    public class TopLevelMenuTests : IDisposable
    {
        private readonly HartRig _rig = new HartRig();

        public void Dispose() => _rig.Dispose();

        [Fact]
        public void The_menus_are_the_package_and_standard_symbols_the_description_defines_in_their_order()
        {
            // The package lists "no_such_menu" among real names, and the test expects it to be
            // dropped. Every other call on the stub yields null.
            var package = Stub.Of<IPackageService>(c => c.MethodName == "GetNonDdSpecMenus"
                ? new GetNonDdSpecMenusResult(new Velledex.CCS.Fdi.Core.ConfigurationStatus(), new[] { "diagnostic_root_menu", "no_such_menu", "range_menu" })
                : null);
            var provider = new TopLevelMenuProvider(_rig.Eddservice, package, _rig.Device, _rig.Logger);

            var result = provider.GetTopLevelMenus(null, _rig.Context);

            Assert.True(result.Status.IsSuccessful);
            // Expected order: the package's known names in the order given, then the standard root
            // menus.
            Assert.Equal(new[] { "diagnostic_root_menu", "range_menu", "device_root_menu", "process_variables_root_menu", "download_to_device_root_menu", "upload_from_device_root_menu" },
                result.Menus.Select(m => ((Menu)m.DdItem).Name));
            // The item ids are checked in the same order as the names. Single throws unless each
            // access key holds exactly one key element.
            Assert.Equal(new[] { 0x3005u, 0x3003u, 0x3001u, 0x3004u, 0x3007u, 0x3006u },
                result.Menus.Select(m => ((IdedNonValueItemReferenceIdentifier)m.Identifier).AttributeAccessKey.KeyElements.Single().ItemId));
            Assert.All(result.Menus, m => Assert.Equal(ItemTypeEnum.Menu, m.Identifier.ResolvedItemType));
        }
    }
}
