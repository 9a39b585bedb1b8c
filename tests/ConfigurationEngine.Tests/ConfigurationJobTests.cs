using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace ConfigurationEngine.Tests
{
    /// <summary>
    /// The configuration engine's jobs on the simulated HART device PT-301, through DeviceHost's stack:
    /// ConfigurationBootStrapper -> ConfigurationFactory.CreateConfiguration -> ConfigurationManager.
    /// </summary>
    public class ConfigurationJobTests : IClassFixture<EngineFixture>
    {
        private const uint Pressure = 0x4014;

        private readonly EngineFixture _engine;

        public ConfigurationJobTests(EngineFixture engine)
        {
            _engine = engine;
        }

        private static IdedValueItemReferenceIdentifier Variable(uint itemId)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId) });
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        private WorkspaceHandle Device => _engine.Manager.GetWorkspaceHandle(WorkspaceId.Device);

        [Fact]
        public void CreateConfiguration_ForTheHartDevice_GivesItsConfigurationManager()
        {
            Assert.True(_engine.Created.Status.IsSuccessful, _engine.Created.Status.ToString());
            Assert.NotNull(_engine.Manager);
        }

        [Fact]
        public void CreateConfiguration_ForADeviceWithoutDescription_GivesUnrecoverableScenario()
        {
            // a HART device of the host's whose package service has no description path
            var hsi = _engine.Settings.Hsis.Single(h => h.Devices.Any(d => d.Id == EngineFixture.Device));
            hsi.Devices.Add(new DeviceSettings { Id = "PT-302", HsiSid = hsi.Sid, Settings = hsi.Devices[0].Settings, Protocol = "HART", ManufacturerId = 0x1A });

            var created = _engine.Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(
                new Velledex.CCS.Common.Data.View.DeviceOnlineView(new SystemId("PT-302")), EngineFixture.NewContext(), _engine.Prompts, null));

            Assert.False(created.Status.IsSuccessful);
            Assert.Equal(StatusCodes.ConfigurationStatusCode.UnrecoverableScenario, created.Status.StatusData);
            Assert.Null(created.ConfigurationManager);
        }

        [Fact]
        public void Browse_TopLevelMenus()
        {
            var manager = _engine.Manager;
            var menus = EngineFixture.Call(
                (cb, s) => manager.BeginGetTopLevelMenus(new GetTopLevelMenuSpecifier(Variable(Pressure), EngineFixture.NewContext()), cb, s),
                manager.EndGetTopLevelMenus);
            Assert.True(menus.Status.IsSuccessful, menus.Status.ToString());
            Assert.NotEmpty(menus.Menus);
        }
    }
}
