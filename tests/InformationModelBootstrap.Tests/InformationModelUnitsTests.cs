using System;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>A parameter's units read through the ActivityManager of DeviceHost's stack.</summary>
    [Collection(InformationModelStackCollection.Name)]
    public class InformationModelUnitsTests
    {
        private const string Online = "/Objects/DeviceSet/PT-301/Online/NonEdit";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly IActivityManager _manager;

        public InformationModelUnitsTests(InformationModelStack im)
        {
            _manager = im.Manager;
        }

        /// <summary>The PV's Units attribute is the unit its description names (unit=kPa).</summary>
        [Fact]
        public void Read_ThePvsUnits_GivesTheUnitItsDescriptionNames()
        {
            IAsyncResult pending = _manager.BeginRead(new ReadSpecifier(_manager.RootNodeId, Online + "/process_variables_root_menu/pressure",
                new[] { "Units" }, Context, new SystemId("PT-301")), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the read did not complete");
            ReadResult result = _manager.EndRead(pending);

            Assert.True(result.Status.IsSuccessful, result.Status.StatusData + "");
            AttributeReadResult units = result.AttributeReadResults.Single();
            Assert.True(units.Status.IsSuccessful, "Units: " + units.Status.StatusData);
            Assert.Equal("kPa", Assert.IsType<ArithmeticUnits>(units.AttributeValue).Value);
        }
    }
}
