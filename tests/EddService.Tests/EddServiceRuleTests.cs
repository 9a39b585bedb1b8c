/*
 * Checks rules and error paths of EddService, plus the protobuf converters and the logging
 * callback it uses. Tests that query the service call Create first, which builds it on the default
 * HART device PT-301, or on PT-101 with FF for the block test. The converter and callback tests
 * never touch the service. KeywordChildren builds the two-element key (the variable by its id,
 * then the keyword at index 0) that asks for a variable's children under one attribute keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EddWrapper;
using Google.Protobuf;
using HostRigs;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using EddWrapperXP.Interop.Proxy.pInvoke.Serializers;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace EddService.Tests
{
    using BlockInfo = Velledex.CCS.Common.Data.BlockInfoManager.BlockInfo;

    /// <summary>The rules and error paths of EddService that the jobs rest on.</summary>
    public class EddServiceRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh Engine, and Dispose
        /// releases it afterwards.
        /// </summary>
        private readonly Engine _engine = new Engine();

        public void Dispose() => _engine.Dispose();

        private IEnumerable<EddServiceReference> KeywordChildren(uint variableId, ItemTypeEnum keyword) =>
            _engine.Service.GetChildren(new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(keyword, new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Variable, variableId), new ReferenceIdentifierElement(keyword, 0u),
            })), _engine.Context));

        [Fact]
        public void A_variables_keyword_children_are_its_enumerations_and_an_action_list_it_has_none_of_is_empty()
        {
            _engine.Create();
            var units = KeywordChildren(0x4013, ItemTypeEnum.Enumerations).ToList();
            Assert.All(units, u => Assert.Equal(ItemTypeEnum.Enumeration, u.EddServiceReferenceIdentifier.ResolvedItemType));
            // Assert.Equal compares the sequences in order, so the children must come back in this
            // order with these values.
            Assert.Equal(new uint[] { 6, 7, 8, 11, 12, 237 }, units.Select(u => Convert.ToUInt32(u.LookUpFeature(FeatureType.Value).Value)));
            // The second child is the one whose value is 7.
            Assert.Equal("bar", units[1].LookUpFeature(FeatureType.Description).Value);

            // A keyword the variable has nothing under gives an empty sequence, not an exception.
            Assert.Empty(KeywordChildren(0x4013, ItemTypeEnum.PostEditActions));
        }

        [Fact]
        public void A_range_bound_the_host_has_no_value_for_stays_undefined()
        {
            _engine.Create();
            // Single also checks that the variable has exactly one min/max pair.
            var range = KeywordChildren(0x401A, ItemTypeEnum.MinMaxValues).Single();
            Assert.False(range.LookUpFeature(FeatureType.MinValue).IsDefined);
            Assert.Equal(400.0, Convert.ToDouble(range.LookUpFeature(FeatureType.MaxValue).Value));
            // Asked shows the service did ask the workspace for this item id, so the min bound
            // stays undefined because no value came back, not because it was never asked for.
            Assert.Contains(0x401Bu, _engine.Asked);
        }

        [Fact]
        public void An_attribute_the_item_lacks_is_an_error_row_beside_the_others()
        {
            _engine.Create();
            // One result comes back per specifier, in the order given, so the lacking attribute
            // comes first and the label second.
            var results = _engine.Service.GetAttributes(new EddAttributesSpecifier(new IdedValueItemReferenceIdentifier(151, ItemTypeEnum.Variable),
                new[] { new AttributeSpecifier(AttributeNameEnum.ConstantUnits), new AttributeSpecifier(AttributeNameEnum.Label) }, _engine.Context)).ToList();
            // The missing attribute fails only its own row; the label beside it still succeeds.
            Assert.False(results[0].Status.IsSuccessful);
            Assert.True(results[1].Status.IsSuccessful);
            Assert.Equal("Device status", results[1].Value);
        }

        [Fact]
        public void A_reference_sent_to_the_engine_and_mapped_back_keeps_its_item_type()
        {
            var reference = new EddServiceWrapperReference();
            reference.CreateWrapperReference(new IdedValueItemReferenceIdentifier(0x4013, ItemTypeEnum.Variable));

            // The request carries the reference across, and the response is built around that same
            // reference to map it back.
            var request = ProtobufConverter.BuildGetUnitsIdExRequest(reference, 0, 0, "en");
            var back = ProtobufConverter.GetGetUnitsIdExResponse(new EddWrapperXProto.GetUnitsIdExResponse { WrapperUnitReference = request.ItemReference });

            Assert.Equal(ItemType.Variable, back.GetResolvedItemType());
        }

        [Fact]
        public void A_header_reply_without_a_header_block_gives_no_profile_and_no_layout()
        {
            // An empty response message carries no header block at all.
            var header = ProtobufConverter.GetGetWrapperHeaderInfoResponse(new EddWrapperXProto.GetHeaderInformationExResponse());

            Assert.Equal(WrapperEddProfile.NoProfileSpecified, header.EddProfile);
            Assert.Equal(0, (int)header.Layout);
        }

        [Fact]
        public void A_log_message_the_engine_hands_over_is_freed_through_its_deleter()
        {
            var freed = IntPtr.Zero;
            // The deleter only records the pointer it gets, so the test can compare it and still
            // free the buffer itself at the end.
            Deleter deleter = p => freed = p;
            var message = new EddWrapperXProto.LogMessagePack { Message = "m", Category = "c" }.ToByteArray();
            var pack = new ProtoWrapperArgument { pData = Marshal.AllocHGlobal(message.Length), ulSize = (UIntPtr)message.Length, deleter = Marshal.GetFunctionPointerForDelegate(deleter) };
            Marshal.Copy(message, 0, pack.pData, message.Length);
            // Callbacks is reached by reflection, and its third argument is a logger stub that
            // answers every call with null.
            var callbacks = Activator.CreateInstance(typeof(PInvokeSignatures).Assembly.GetType("EddWrapperXP.Interop.Proxy.pInvoke.shared.Helpers.Callbacks"), new object[] { null, null, Stub.Of<IWrapperLogger>(c => null) });
            var log = (PInvokeSignatures.WrapperLoggerLogDelegate)Delegate.CreateDelegate(typeof(PInvokeSignatures.WrapperLoggerLogDelegate), callbacks, "LogCallback");

            // The pack is passed by ref, as the native side hands it over.
            log(ref pack, WrapperTraceEventTypeEnum.Information);

            Assert.Equal(pack.pData, freed);
            // Freed here because the recording deleter released nothing.
            Marshal.FreeHGlobal(pack.pData);
        }

        [Fact]
        public void A_block_the_description_has_no_block_for_is_refused()
        {
            // A separate engine on the FF device PT-101, disposed by the using block.
            using (var ff = new Engine("PT-101"))
            {
                ff.Create(CommProtocolEnum.FF);
                // The first block is one the description has. The description has no block
                // matching the second block's type and item id, so the whole call throws.
                var ex = Assert.Throws<StatusException>(() => ff.Service.AddBlocks(new[]
                {
                    new BlockInfo(1000, BlockTypeEnum.Resource, 0x0133, new CharacteristicsRecord { DDItemId = 0x80010001, Tag = "RB" }),
                    new BlockInfo(1400, BlockTypeEnum.Transducer, 0x9999, new CharacteristicsRecord { DDItemId = 0x80019999, Tag = "TB" }),
                }, ff.Context));
                Assert.Equal(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.FailedToAddBlock, ex.Status.StatusData);
            }
        }
    }
}
