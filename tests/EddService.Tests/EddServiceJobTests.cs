/*
 * Exercises the EDD service through the Engine helper. The helper creates the service over a
 * device description and records which item ids the service asks of the host. Each test calls
 * Create first. It then queries items, attributes, keyword children, command definitions or header
 * data, or runs a method to completion or cancellation. Host values are set on the helper
 * beforehand, and its Asked list shows what was requested. xUnit builds a fresh instance per test,
 * so each test gets its own engine, disposed afterwards through IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace EddService.Tests
{
    using BlockInfo = Velledex.CCS.Common.Data.BlockInfoManager.BlockInfo;
    using ReferenceItem = Velledex.CCS.Common.Data.Command.ReferenceItem;

    /// <summary>One test a job of 117's EddService on the EDD engine stand-in, as 114 creates and starts it.</summary>
    public class EddServiceJobTests : IDisposable
    {
        /// <summary>
        /// Not yet created; each test chooses when, and with which protocol, to call Create.
        /// </summary>
        private readonly Engine _engine = new Engine();

        public void Dispose() => _engine.Dispose();

        /// <summary>
        /// Shorthand for a variable reference by item id alone.
        /// </summary>
        private static IdedValueItemReferenceIdentifier Variable(uint id) => new IdedValueItemReferenceIdentifier(id, ItemTypeEnum.Variable);

        /// <summary>
        /// The action identifier passed to StartAction: a one-element compound key of type Action.
        /// </summary>
        private static readonly EddServiceReferenceIdentifier Method = new EddServiceReferenceIdentifier(ItemTypeEnum.Action,
            new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Action, 0x5001u) }));

        [Fact]
        public void Create_starts_the_engine_and_a_missing_description_is_an_EddWrapperStatus()
        {
            _engine.Create();
            // The header becomes available once Create has loaded a description.
            Assert.NotNull(_engine.Service.GetHeaderInformation());

            using (var other = new Engine())
            {
                // A description path that does not exist fails Create with a StatusException. Its
                // status data is an EddWrapperStatus, not a plain exception.
                var ex = Assert.Throws<StatusException>(() => other.Create(CommProtocolEnum.HART, "/nonexistent/device.desc"));
                Assert.IsType<EddWrapperStatus>(ex.Status.StatusData);
            }
        }

        [Fact]
        public void Items_are_found_by_symbol_and_id_a_root_menu_lists_its_items_and_an_unknown_symbol_gives_no_item()
        {
            _engine.Create();
            var service = _engine.Service;
            var ctx = _engine.Context;
            var menuId = service.GetItemIdFromSymbolName("device_root_menu", ctx);
            Assert.True(menuId.IsDefined);
            // DoItemsExist answers per id, in the order asked. The found menu yields true; an id
            // the description lacks yields false.
            Assert.Equal(new[] { true, false }, service.DoItemsExist(new[] { menuId, new ItemId(0xDEAD) }, ctx).ToArray());
            var menu = service.GetItemById(new ConfigurationReferenceIdentifier(), menuId.Id, ctx);
            Assert.Equal(ItemTypeEnum.Menu, menu.EddServiceReferenceIdentifier.ResolvedItemType);

            // The children of a menu are asked for by its items keyword, as 137's reference list builder does.
            var items = new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Items, new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Menu, menuId.Id), new ReferenceIdentifierElement(ItemTypeEnum.Items, 0u),
            }));
            var children = service.GetChildren(new EddChildrenSpecifier(items, ctx)).ToList();
            // The children come back in the order the menu lists them: two submenus, four
            // variables, then the method.
            Assert.Equal(new[] { "device_information_menu", "range_menu", "tag", "descriptor", "message", "date", "write_message_method" },
                children.Select(c => c.LookUpFeature(FeatureType.SymbolName).Value));
            Assert.Equal(ItemTypeEnum.Menu, children[0].EddServiceReferenceIdentifier.ResolvedItemType);
            Assert.Equal(ItemTypeEnum.Variable, children[2].EddServiceReferenceIdentifier.ResolvedItemType);

            // An unknown symbol gives an undefined id rather than an exception, and an unknown id
            // gives a null item.
            Assert.False(service.GetItemIdFromSymbolName("no_such_symbol", ctx).IsDefined);
            Assert.Null(service.GetItemById(new ConfigurationReferenceIdentifier(), 0xDEAD, ctx));
        }

        [Fact]
        public void Attributes_of_the_PV_and_a_range_bound_asked_of_the_host()
        {
            _engine.Create();
            var service = _engine.Service;
            // Several attributes are requested in one call. The results are keyed by attribute
            // name, so row order does not matter here, while a repeated name would make
            // ToDictionary throw.
            var results = service.GetAttributes(new EddAttributesSpecifier(Variable(0x4014),
                new[] { new AttributeSpecifier(AttributeNameEnum.Label), new AttributeSpecifier(AttributeNameEnum.ConstantUnits), new AttributeSpecifier(AttributeNameEnum.Handling) },
                _engine.Context)).ToDictionary(r => r.AttributeName);
            Assert.Equal("Pressure", results[AttributeNameEnum.Label].Value);
            Assert.Equal("kPa", results[AttributeNameEnum.ConstantUnits].Value);
            Assert.Equal(AttributeHandlingEnum.Read, results[AttributeNameEnum.Handling].Value);

            // The range is read as the children of the variable's min-max keyword (137's range resolvers).
            Assert.Equal(Tuple.Create(-100.0, 400.0), Range(0x4014));

            // The upper range value's minimum is the lower range value, which the engine asks of the host.
            _engine.Values[0x401B] = 25.0f;
            // 25.0f converts to exactly 25.0, so the host-supplied minimum compares equal as a
            // double.
            Assert.Equal(Tuple.Create(25.0, 400.0), Range(0x401A));
            Assert.Contains(0x401Bu, _engine.Asked);
        }

        /// <summary>
        /// Reads a variable's range from the min-max keyword under the variable, at index 0. That
        /// keyword must yield exactly one child, or Single throws. The child's MinValue and
        /// MaxValue features are converted to double whatever numeric type they hold.
        /// </summary>
        private Tuple<double, double> Range(uint variableId)
        {
            var rid = new AttributeKeywordReferenceIdentifier(ItemTypeEnum.MinMaxValues, new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Variable, variableId), new ReferenceIdentifierElement(ItemTypeEnum.MinMaxValues, 0u),
            }));
            var pair = _engine.Service.GetChildren(new EddChildrenSpecifier(rid, _engine.Context)).Single();
            return Tuple.Create(Convert.ToDouble(pair.LookUpFeature(FeatureType.MinValue).Value), Convert.ToDouble(pair.LookUpFeature(FeatureType.MaxValue).Value));
        }

        [Fact]
        public void Commands_that_read_the_PV_their_reply_items_and_the_PV_size()
        {
            _engine.Create();
            var service = _engine.Service;
            var ctx = _engine.Context;
            var commands = service.GetCommandList(Variable(0x4014), RequestOperation.Read, ctx).ToList();
            // Either command may come first; the next assert compares the full set after sorting.
            Assert.Contains(commands.First().CommandNumber, new uint[] { 1, 3 });
            Assert.Equal(new uint[] { 1, 3 }, commands.Select(c => c.CommandNumber).OrderBy(n => n));

            // Command 3, transaction 0. Each reply item is identified below by the last element of
            // its key.
            var transaction = service.GetCommandTransactionDefinitionByCommandNumber(ctx, 3, 0).Transaction;
            Assert.Equal(new uint[] { 150, 151, 0x4015, 0x4013, 0x4014 },
                transaction.ReplyItems.Cast<ReferenceItem>().Select(i => i.ReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId));
            // The first two reply items are flagged Info; the other three carry no flag.
            Assert.Equal(new[] { ReferenceFlag.Info, ReferenceFlag.Info, ReferenceFlag.NotDefined, ReferenceFlag.NotDefined, ReferenceFlag.NotDefined },
                transaction.ReplyItems.Cast<ReferenceItem>().Select(i => i.Flag).ToArray());
            Assert.Empty(transaction.RequestItems);

            var typeAndSize = service.GetParameterTypeAndSize(Variable(0x4014), ctx);
            Assert.Equal(VariableTypeEnum.Float, typeAndSize.Type);
            // A Float parameter takes 4 bytes.
            Assert.Equal(4, typeAndSize.Size);
        }

        [Fact]
        public void A_method_runs_to_its_end_and_a_cancelled_one_ends_early()
        {
            _engine.Create();
            var service = _engine.Service;
            // A method's definition as the engine interprets it (the stand-in's steps).
            const string definition = "acknowledge \"Write a new message?\"\ninput message \"Enter the new message\"\nsend 17";

            _engine.Answer = true;
            // Each run gets its own call context; the second run below creates a new one rather
            // than reusing this one.
            var ctx = _engine.NewCallContext();
            service.StartAction(Method, definition, ctx, _engine.ActionHandler, out var asyncResult);
            // StartAction returns before the method ends, and Completed marks the end. The
            // 30-second bound makes a hang fail the test instead of blocking it.
            Assert.True(_engine.Completed.Wait(TimeSpan.FromSeconds(30)));
            // EndAction collects the outcome through the async result from StartAction, together
            // with the same context.
            Assert.False(service.EndAction(asyncResult, ctx).Aborted);
            Assert.Equal(0x2011u, _engine.SentCommand);   // command 17's item id, as the data source takes it

            _engine.Answer = false;
            // Both signals are still set from the first run, so they are reset and the waits below
            // see only the second run.
            _engine.Completed.Reset();
            _engine.Prompted.Reset();
            ctx = _engine.NewCallContext();
            service.StartAction(Method, definition, ctx, _engine.ActionHandler, out asyncResult);
            // Cancellation is sent only after the method has reached a prompt, so it interrupts a
            // method that is still running.
            Assert.True(_engine.Prompted.Wait(TimeSpan.FromSeconds(30)));
            service.CancelMethod(asyncResult, ctx);
            Assert.True(_engine.Completed.Wait(TimeSpan.FromSeconds(30)));
            // The cancelled run still reaches Completed, but its result is marked aborted.
            Assert.True(service.EndAction(asyncResult, ctx).Aborted);
        }

        [Fact]
        public void Header_information_and_a_string_translation()
        {
            _engine.Create();
            var header = _engine.Service.GetHeaderInformation();
            Assert.Equal(0x1Au, header.MfrId);
            // Translation picks the text after the requested language tag: for "de", "|de|"
            // selects "Druck" over the English "Pressure".
            Assert.Equal("Druck", _engine.Service.GetStringTranslation("|en|Pressure|de|Druck", "de"));
        }

        [Fact]
        public void FF_blocks_are_added_and_an_AI_block_parameter_has_its_offset()
        {
            // A second engine built for FF with its own argument and disposed by the using block;
            // the class engine stays uncreated in this test.
            using (var ff = new Engine("PT-101"))
            {
                ff.Create(CommProtocolEnum.FF);
                var service = ff.Service;
                var ctx = ff.Context;
                // Each BlockInfo gives a block number, a block type, an id and a characteristics
                // record with its DD item id and tag.
                service.AddBlocks(new[]
                {
                    new BlockInfo(1000, BlockTypeEnum.Resource, 0x0133, new CharacteristicsRecord { DDItemId = 0x80010001, Tag = "RB" }),
                    new BlockInfo(1200, BlockTypeEnum.Function, 0x0101, new CharacteristicsRecord { DDItemId = 0x80010002, Tag = "AI" }),
                }, ctx);

                // The parameter is keyed by the function block's number 1200 followed by the
                // variable id, given identically in both compound keys the identifier takes.
                var outParameter = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, new CompoundKey(new List<ReferenceIdentifierElement>
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Block, 1200u), new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x8002000Au),
                }), new CompoundKey(new List<ReferenceIdentifierElement>
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Block, 1200u), new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x8002000Au),
                }));
                // The offset is asked for the same variable id that the key ends in.
                Assert.Equal(8, service.GetParamOffset(ctx, outParameter, 0x8002000A));
            }
        }
    }
}
