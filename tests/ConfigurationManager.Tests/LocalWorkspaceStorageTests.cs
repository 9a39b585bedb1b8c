/*
 * Asks LocalWorkspaceStorage.GetListCount about value array 200. The description stub reports the
 * array's element type as 300 through the ValueType attribute, GetItemById turns that into a
 * variable reference, and IsVariableLocal is asked about it. The test records every id asked about
 * and expects exactly one question, about 300, and a count of 0.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// 137's LocalWorkspaceStorage on a description double: value array 200 has variable 300 as its
    /// element type.
    /// </summary>
    public class LocalWorkspaceStorageTests
    {
        /// <summary>
        /// A reference whose compound key has a single element of the given type and id, and no
        /// features.
        /// </summary>
        private static EddServiceReference Item(ItemTypeEnum type, uint id) =>
            new EddServiceReference(new EddServiceReferenceIdentifier(type, new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(type, id) })), null);

        [Fact]
        public void A_value_array_is_checked_for_local_data_through_its_element_variable()
        {
            // Collects the last key element's item id for each IsVariableLocal call, in call
            // order.
            var askedLocal = new List<uint>();
            var edd = Stub.Of<IEddService>(c =>
            {
                switch (c.MethodName)
                {
                    // Each requested attribute gets its own result: ValueType answers 300 with a
                    // default status, and any other attribute answers AttributeUnsupported with no
                    // value.
                    case "GetAttributes":
                        // The description answers an array's element type; it knows no other attribute here.
                        return ((EddAttributesSpecifier)c.Args[0]).Attributes.Select(a => a.AttributeName == AttributeNameEnum.ValueType
                            ? new AttributeResult(new ConfigurationStatus(), 300u, a.AttributeName)
                            : new AttributeResult(new ConfigurationStatus(ConfigurationStatusCode.AttributeUnsupported), null, a.AttributeName)).ToList();
                    case "GetItemById":
                        // Any id passed as the second argument comes back as a variable reference,
                        // so element type 300 becomes variable 300.
                        return Item(ItemTypeEnum.Variable, (uint)c.Args[1]);
                    case "IsVariableLocal":
                        askedLocal.Add(((IdedValueItemReferenceIdentifier)c.Args[0]).ValueAccessKey.KeyElements.Last().ItemId);
                        return true;
                    default:
                        return null;
                }
            });
            var storage = new LocalWorkspaceStorage(Stub.Of<IDataItemFactory>(c => null), new IVariableValidator[0], edd, new RecordingLogger(), Stub.Of<ISyncService>(c => null));

            var count = storage.GetListCount(new IdedNonValueItemReferenceIdentifier(200, ItemTypeEnum.ValueArray), new SystemId("hart-1"), null, Stub.Of<IDataSource>(c => null));

            Assert.Equal(0u, count);
            // Sequence equality means exactly one local check, made on element variable 300 and
            // not on array 200.
            Assert.Equal(new[] { 300u }, askedLocal);
        }
    }
}
