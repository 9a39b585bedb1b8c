using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationContracts.Tests
{
    /// <summary>
    /// The features the EDD service (117) stores on what it returns are read by the protocol rules
    /// (091 HART, 040 GPE) and the attribute resolvers (137) under their own names; these tests hold
    /// the two sides together.
    /// </summary>
    public class EddServiceFeatureTests
    {
        // A feature as the EDD service makes one for a value the engine gave.
        private sealed class EngineFeature : IFeature
        {
            public EngineFeature(FeatureType featureType, object value)
            {
                FeatureType = featureType;
                Value = value;
            }

            public FeatureType FeatureType { get; }
            public object Value { get; }
            public bool IsDefined => true;
        }

        private static Dictionary<FeatureType, IFeature> Features(params (FeatureType Type, object Value)[] features)
        {
            var result = new Dictionary<FeatureType, IFeature>();
            foreach (var (type, value) in features)
            {
                result.Add(type, new EngineFeature(type, value));
            }
            return result;
        }

        [Fact]
        public void CommandTransactionFeaturesAreFoundUnderTheNamesTheProtocolRulesRead()
        {
            // HART: stored as GetCommandTransactionDefinitionByItemId stores them, read as HartCommandService reads them.
            var hart = new EddServiceCommandTransactionDefinition(
                Features((FeatureType.CmdOperation, RequestOperation.Write), (FeatureType.SymbolName, "write_tag_descriptor_date"), (FeatureType.CmdNumber, 18u)),
                null);

            Assert.Equal(RequestOperation.Write, (RequestOperation)hart.GetFeature(FeatureType.CmdOperation).Value);
            Assert.Equal(18u, hart.GetFeature(FeatureType.CmdNumber).Value);
            Assert.Equal("write_tag_descriptor_date", hart.GetFeature(FeatureType.SymbolName).Value);
            Assert.False(hart.GetFeature(FeatureType.Header).IsDefined);

            // GPE: the transaction's header is the command string GpeRequestHandler sends.
            var gpe = new EddServiceCommandTransactionDefinition(
                Features((FeatureType.CmdOperation, RequestOperation.Read), (FeatureType.SymbolName, "read_level"), (FeatureType.Header, "RL")),
                null);

            Assert.Equal(RequestOperation.Read, (RequestOperation)gpe.GetFeature(FeatureType.CmdOperation).Value);
            Assert.Equal("RL", gpe.GetFeature(FeatureType.Header).Value);
            Assert.Equal("read_level", gpe.GetFeature(FeatureType.SymbolName).Value);
            Assert.False(gpe.GetFeature(FeatureType.CmdNumber).IsDefined);
        }

        [Fact]
        public void AFeatureTheEngineDidNotGiveIsUndefinedRatherThanMissing()
        {
            // A bit-enumeration item with a key and no label or help, as the engine may return one:
            // the resolvers test IsDefined on every look-up and skip the item.
            var item = new EddServiceReference(
                new EddServiceReferenceIdentifier(ItemTypeEnum.Bit, new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 151u), new ReferenceIdentifierElement(ItemTypeEnum.Bit, 4u) })),
                Features((FeatureType.Value, 4u), (FeatureType.Description, "Field device malfunction")));

            Assert.Equal(4u, item.LookUpFeature(FeatureType.Value).Value);
            Assert.Equal("Field device malfunction", item.LookUpFeature(FeatureType.Description).Value);

            var help = item.LookUpFeature(FeatureType.Help);
            Assert.False(help.IsDefined);
            Assert.Equal(FeatureType.Help, help.FeatureType);
            Assert.Null(help.Value);
        }
    }
}
