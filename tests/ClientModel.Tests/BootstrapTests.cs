/*
 * Checks the client layer that ClientStack builds, with no device behind it. UID layout XML goes
 * through the factory collection's BaseTFactory into a record, and UidResultConverter turns that
 * record into layout objects whose labels, flags, bookmarks and items the tests read back. The
 * model factory's refusals are checked before and after a conventional bootstrapper is injected.
 * Each test builds its own ClientStack, so an injection in one test does not reach another.
 */
using DeviceHost;
using System;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Conventional.Client.Bootstrapping;
using Velledex.CCS.Conventional.Client.Client.Specifiers;
using Xunit;

namespace ClientModel.Tests
{
    public class BootstrapTests
    {
        [Fact]
        public void MenuUidBecomesLayoutObjectsThroughTheClientFactories()
        {
            var stack = new ClientStack();
            var factories = stack.Client.FactoryCollection;
            // The status is serialized into the XML below, then looked up by equality in the
            // failing item's status chain, so this one instance serves both.
            var elementStatus = new Status(InformationModelStatus.ItemNotAccessible, StatusType.Error, false);
            // Items holds four elements in order (a parameter, a column break, a constant text and
            // an ElementStatus), which the assertions read back as items 0 to 3.
            string xml = "<UidLayoutInformation><Menu>" +
                "<Review>False</Review><Validity>True</Validity><Visibility>True</Visibility><Label>Process variables</Label><Help>Main values</Help>" +
                "<Items>" +
                "<Parameter NodeId=\"ns=1;s=PV\"><VariableType>Float</VariableType><DisplayLabel>True</DisplayLabel><DisplayValue>True</DisplayValue><DisplayUnits>False</DisplayUnits></Parameter>" +
                "<ColumnBreak /><ConstantItem>Loop test</ConstantItem>" +
                "<ElementStatus>" + stack.StatusSerializer.Serialize(elementStatus) + "</ElementStatus>" +
                "</Items><Bookmark>menu</Bookmark></Menu></UidLayoutInformation>";

            var record = factories.BaseTFactory.CreateBaseT(xml);
            // The converter takes the record together with a model context and a system id; this
            // stack has no address space, so the layout comes from the XML alone.
            var uid = factories.UidResultConverter.ConvertObject(record, new ModelContext(), new SystemId("hart-1"));

            var menu = Assert.IsAssignableFrom<IUidLayoutSummary>(uid);
            Assert.Equal("Process variables", menu.GetLabel().Data);
            Assert.True(menu.GetValidity().Data);
            Assert.Equal("menu", menu.GetBookmark().Data);
            // The cast is needed because help and items come from the content of the generic
            // layout interface, not from the summary asserted above.
            var content = ((IUidLayout<IUidLayoutContent>)menu).GetContent();
            Assert.True(content.Status.IsSuccessful);
            Assert.Equal("Main values", content.Data.GetHelp().Data);
            var items = content.Data.GetItems().ItemsList.ToList();
            Assert.Equal(4, items.Count);
            var parameter = Assert.IsAssignableFrom<IUidParameter>(items[0].Data);
            Assert.Equal(VariableTypeEnum.Float, parameter.GetVariableType().Data);
            // DisplayUnits was False in the XML while the other display flags were True, so this
            // checks that the flag is read per element.
            Assert.False(parameter.GetDisplayUnits().Data);
            Assert.IsAssignableFrom<IUidColumnBreak>(items[1].Data);
            Assert.Equal("Loop test", Assert.IsAssignableFrom<IUidText>(items[2].Data).GetText().Data);
            // The element that could not be built stands in the list as a failure with its status.
            Assert.False(items[3].Status.IsSuccessful);
            Assert.Contains(elementStatus, Flatten(items[3].Status));
        }

        [Fact]
        public void ActionInAMenuGivesTheBookmarkOfItsElement()
        {
            var stack = new ClientStack();
            var factories = stack.Client.FactoryCollection;
            string xml = "<UidLayoutInformation><Menu><Label>Methods</Label><Items>" +
                "<Action NodeId=\"ns=1;s=LoopTest\"><Bookmark>loop test</Bookmark></Action>" +
                "</Items><Bookmark>menu</Bookmark></Menu></UidLayoutInformation>";

            var menu = (IUidLayout<IUidLayoutContent>)factories.UidResultConverter.ConvertObject(factories.BaseTFactory.CreateBaseT(xml), new ModelContext(), new SystemId("hart-1"));
            // Assert.Single also proves that the menu holds exactly the one Action item.
            var action = Assert.IsAssignableFrom<IUidAction>(Assert.Single(menu.GetContent().Data.GetItems().ItemsList).Data);

            // The action's own Bookmark is expected here, not the menu's "menu" bookmark.
            Assert.Equal("loop test", ((IBookmarkable)action).GetBookmark().Data);
        }

        [Fact]
        public void ModelFactoryRefusesPairsNoProviderMakesAndASecondConventionalInjection()
        {
            var stack = new ClientStack();

            // A fresh stack has no provider for an IParameter model of a DeviceSpecifier, so the
            // factory throws.
            Assert.Throws<ModelProviderNotFoundException>(() =>
                stack.Client.ModelFactory.Create<IParameter, DeviceSpecifier>(new DeviceSpecifier(new SystemId("hart-1")), new ModelContext()));

            new ConventionalDeviceBootstrapper().InjectIntoClient(stack.Client.ModelFactory, null, stack.Client.FactoryCollection, stack.Logger, null);
            // Even after the conventional injection, no provider makes an IParameter for a
            // ConventionalDeviceSpecifier.
            Assert.Throws<ModelProviderNotFoundException>(() =>
                stack.Client.ModelFactory.Create<IParameter, ConventionalDeviceSpecifier>(new ConventionalDeviceSpecifier(new SystemId("valve-1")), new ModelContext()));
            // The conventional specifier is allowed once by the access control provider.
            Assert.Throws<ArgumentException>(() =>
                new ConventionalDeviceBootstrapper().InjectIntoClient(stack.Client.ModelFactory, null, stack.Client.FactoryCollection, stack.Logger, null));
        }

        /// <summary>
        /// Yields depth first: the status itself, then each inner status followed by its own inner
        /// ones. A null status yields nothing, and a null InnerStatuses counts as empty. For A with
        /// inner statuses B and C, where B holds D, the order is A, B, D, C.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Status> Flatten(Status status)
        {
            if (status == null) yield break;
            yield return status;
            foreach (var inner in status.InnerStatuses ?? Enumerable.Empty<Status>())
                foreach (var s in Flatten(inner))
                    yield return s;
        }
    }
}
