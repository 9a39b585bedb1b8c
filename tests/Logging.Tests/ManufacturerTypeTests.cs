using AMSDeviceConfigurator.ManufacturerType;
using Xunit;

namespace Logging.Tests
{
    public class ManufacturerTypeTests
    {
        [Fact]
        public void ListsHoldTheirIdsAndNamesAndMatchExactly()
        {
            Assert.Equal(21, VelledexManufacturerType.HartList.Count);
            Assert.Contains("00601A", VelledexManufacturerType.HartList);
            Assert.DoesNotContain("00601a", VelledexManufacturerType.HartList);
            Assert.Equal(14, VelledexManufacturerType.FfList.Count);
            Assert.Contains("005100", VelledexManufacturerType.FfList);
            Assert.DoesNotContain("00601A", VelledexManufacturerType.FfList);
            Assert.Equal(new[] { "Micro Motion" }, VelledexManufacturerType.GpeList);
        }
    }
}
