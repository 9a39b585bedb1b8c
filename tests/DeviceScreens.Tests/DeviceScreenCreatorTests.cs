/*
 * Checks DeviceScreenCreator.IsHostOptionsValid against the screen types a host turns off. A
 * disabled time configuration (Offline) and a disabled menu item (Compare) each reject their
 * screen type, other types pass, and with no host options every type passes. Creator builds the
 * creator with a real, empty screen factory and a mocked logger and aggregator, because only the
 * options check runs here.
 */
using System.Collections.Generic;
using Moq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Xunit;

namespace DeviceScreens.Tests
{
    /// <summary>
    /// The creator DeviceScreenBootstrapper returns: the checks it makes before it asks the screen
    /// factory for a screen. (The bootstrapper itself and the screens are not made here: both load
    /// WPF types, which Mono lacks.)
    /// </summary>
    public class DeviceScreenCreatorTests
    {
        private static DeviceScreenCreator Creator(IDeviceScreenHostOptions hostOptions)
        {
            return new DeviceScreenCreator(Mock.Of<ILogger>(), new DeviceScreenFactory(), Mock.Of<IEventAggregator>(), hostOptions);
        }

        /// <summary>
        /// Only the screen type is set up; the information's other members return Moq defaults.
        /// </summary>
        private static IDeviceScreenInformation Information(DeviceScreenType type)
        {
            var information = new Mock<IDeviceScreenInformation>();
            information.SetupGet(i => i.DeviceScreenType).Returns(type);
            return information.Object;
        }

        [Fact]
        public void HostOptionsRejectOnlyTheScreenTypesTheHostDisabled()
        {
            var hostOptions = new Mock<IDeviceScreenHostOptions>();
            hostOptions.Setup(o => o.DisabledTimeConfigurations()).Returns(new List<ViewDataSource> { ViewDataSource.Offline });
            hostOptions.Setup(o => o.DisabledMenuNavigationItems()).Returns(new List<DeviceMenu> { DeviceMenu.Compare });
            DeviceScreenCreator creator = Creator(hostOptions.Object);

            Assert.False(creator.IsHostOptionsValid(Information(DeviceScreenType.Offline)));
            Assert.False(creator.IsHostOptionsValid(Information(DeviceScreenType.Compare)));
            Assert.True(creator.IsHostOptionsValid(Information(DeviceScreenType.Online)));
            // Null host options disable nothing, so even the Offline screen is accepted.
            Assert.True(Creator(null).IsHostOptionsValid(Information(DeviceScreenType.Offline)));
        }
    }
}
