/*
 * Checks that DeviceScreenFactory calls the activator registered for a mode each time that mode is
 * requested, so every request yields a new screen. It also checks that a mode with no activator
 * throws KeyNotFoundException, and that Dispose drops every registration.
 */
using System.Collections.Generic;
using Moq;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Xunit;

namespace DeviceScreens.Tests
{
    /// <summary>
    /// The screen factory the bootstrapper fills (FullHosted and PartiallyHosted) and the creator
    /// asks by mode.
    /// </summary>
    public class DeviceScreenFactoryTests
    {
        [Fact]
        public void EachModeGetsANewScreenFromItsOwnActivatorAndAnUnregisteredModeIsRefused()
        {
            var factory = new DeviceScreenFactory();
            // Records which activator ran, in order; the expected record is two full-hosted calls
            // and then one partial.
            var made = new List<string>();
            factory.RegisterDeviceScreen(DeviceScreenMode.FullHosted, () => { made.Add("full"); return Mock.Of<IDeviceScreenCallback>(); });
            factory.RegisterDeviceScreen(DeviceScreenMode.PartiallyHosted, () => { made.Add("partial"); return Mock.Of<IDeviceScreenCallback>(); });

            IDeviceScreenCallback first = factory.CreateDeviceScreen(DeviceScreenMode.FullHosted);
            IDeviceScreenCallback second = factory.CreateDeviceScreen(DeviceScreenMode.FullHosted);
            factory.CreateDeviceScreen(DeviceScreenMode.PartiallyHosted);

            Assert.Equal(new[] { "full", "full", "partial" }, made);
            Assert.NotSame(first, second);
            Assert.Throws<KeyNotFoundException>(() => factory.CreateDeviceScreen(DeviceScreenMode.Standalone));
            // After Dispose even a registered mode is refused, just as an unregistered one is.
            factory.Dispose();
            Assert.Throws<KeyNotFoundException>(() => factory.CreateDeviceScreen(DeviceScreenMode.FullHosted));
        }
    }
}
