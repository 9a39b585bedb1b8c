/*
 * Round-trips values through the data serialization service. Each value is serialized to XML,
 * written as text, parsed back and deserialized, and must return with the same runtime type and an
 * equal value. Primitives, units and every kind of reference identifier are covered. Three
 * refusals follow: a value type without a serializer, a stored type name that cannot be resolved,
 * and a reference key naming an item type the enum lacks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.Serialization.Bootstrapping;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.DotNet.Implementation;
using Xunit;
using RefId = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

namespace Common.Tests
{
    public class DataSerializationTests
    {
        /// <summary>
        /// Each call bootstraps a new service without a container, so tests share no serializer
        /// state.
        /// </summary>
        private static IDataSerializationService CreateService()
        {
            var bootstrapper = new SerializationBootstrapper();
            bootstrapper.CreateWithoutContainer(new DotNetWrapper());
            return bootstrapper.DataSerializationService;
        }

        // The service's output goes through text, as it does when it is stored.
        private static object RoundTrip(IDataSerializationService service, object value)
        {
            // Going through ToString and Parse checks that escaping survives the text form, which
            // the quoted and tagged string depends on.
            return service.Deserialize(XElement.Parse(service.Serialize(value).ToString()));
        }

        public static IEnumerable<object[]> PrimitiveValues()
        {
            // The extremes of each integer kind, plus a non-integral float and double, check that
            // neither range nor precision is lost, and that 3.25f, for example, does not come back
            // as a double.
            yield return new object[] { -123456 };
            yield return new object[] { long.MinValue };
            yield return new object[] { uint.MaxValue };
            yield return new object[] { ulong.MaxValue };
            yield return new object[] { "a <tagged> & quoted \" text" };
            yield return new object[] { 3.25f };
            yield return new object[] { Math.PI };
        }

        [Theory]
        [MemberData(nameof(PrimitiveValues))]
        public void EachPrimitiveKindRoundTripsWithItsType(object value)
        {
            var readBack = RoundTrip(CreateService(), value);

            // IsType demands the exact type, so an int that came back as a long would fail here.
            Assert.IsType(value.GetType(), readBack);
            Assert.Equal(value, readBack);
        }

        [Fact]
        public void UnitsRoundTrip()
        {
            var service = CreateService();

            var arithmetic = (ArithmeticUnits)RoundTrip(service, new ArithmeticUnits(true, "kPa"));
            var undescribed = (UndescribedUnits)RoundTrip(service, new UndescribedUnits(1234u));

            Assert.True(arithmetic.IsDefault);
            Assert.Equal("kPa", arithmetic.Value);
            Assert.Equal(1234u, undescribed.Value);
        }

        public static IEnumerable<object[]> ReferenceIdentifiers()
        {
            // A block path shared by the identifiers built from it below.
            var block = new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Block, 3), new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, 0) };
            var builder = new ReferenceIdentifierBuilder();
            yield return new object[] { builder.CreateReferenceIdentifier(block, ItemTypeEnum.Variable, 4) };
            yield return new object[] { builder.CreateReferenceIdentifier(block, ItemTypeEnum.Menu, 9) };
            // The attribute-keyword form takes the block path wrapped in a CompoundKey.
            yield return new object[] { builder.CreateAttributeKeywordReferenceIdentifier(new CompoundKey(block), ItemTypeEnum.Items) };
            yield return new object[] { new ItemKeywordReferenceIdentifier(ItemTypeEnum.Block) };
            yield return new object[] { new ConfigurationReferenceIdentifier("cfg-key") };
            yield return new object[] { new ConstantItemReferenceIdentifier() };
        }

        [Theory]
        [MemberData(nameof(ReferenceIdentifiers))]
        public void ReferenceIdentifiersRoundTrip(RefId rid)
        {
            var readBack = (RefId)RoundTrip(CreateService(), rid);

            Assert.IsType(rid.GetType(), readBack);
            // Both full strings go into the failure message, so a mismatch shows which part
            // differs.
            Assert.True(rid.Equals(readBack), rid.ToFullString() + " <> " + readBack.ToFullString());
        }

        [Fact]
        public void AValueKindWithoutASerializerIsRefused()
        {
            // No serializer is registered for DateTime, so the lookup fails with
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => CreateService().Serialize(DateTime.UtcNow));
        }

        [Fact]
        public void AStoredTypeThatCannotBeResolvedIsRefused()
        {
            // The stored form names the value's type in Type; a type that cannot be loaded is
            // refused with ArgumentException.
            var xml = XElement.Parse("<SerializableData><Type>No.Such.Type, No.Such.Assembly</Type><Data /></SerializableData>");

            Assert.Throws<ArgumentException>(() => CreateService().Deserialize(xml));
        }

        [Fact]
        public void AReferenceKeyWithAnUnknownItemTypeIsRefused()
        {
            var service = CreateService();
            var builder = new ReferenceIdentifierBuilder();
            // A menu identifier built with no block path.
            var xml = service.Serialize(builder.CreateReferenceIdentifier(null, ItemTypeEnum.Menu, 9));
            // Every AttributeAccessKey is rewritten to name an item type the enum lacks, while the
            // rest of the XML stays as serialized.
            foreach (var key in xml.Descendants("AttributeAccessKey"))
            {
                key.Value = "(9:NoSuchItemType)";
            }

            var ex = Assert.Throws<ArgumentException>(() => service.Deserialize(xml));
            // The message names the unknown item type.
            Assert.Contains("NoSuchItemType", ex.Message);
        }
    }
}
