using AMSDeviceConfigurator.ManufacturerType;
using Xunit;

namespace Logging.Tests
{
    public class ManufacturerTypeTests
    {
        [Theory]
        [InlineData("00601A", true)]
        [InlineData("006072", true)]
        [InlineData("00601a", false)]
        [InlineData("424946", false)]
        public void HartLookupMatchesTheHeldIdsExactly(string id, bool own)
        {
            Assert.Equal(own, VelledexManufacturerType.HartList.Contains(id));
        }

        [Fact]
        public void ListsHoldTheirIdsAndNames()
        {
            Assert.Equal(21, VelledexManufacturerType.HartList.Count);
            Assert.Equal(14, VelledexManufacturerType.FfList.Count);
            Assert.Contains("005100", VelledexManufacturerType.FfList);
            Assert.DoesNotContain("00601A", VelledexManufacturerType.FfList);
            Assert.Equal(new[] { "Micro Motion" }, VelledexManufacturerType.GpeList);
        }
    }
}
