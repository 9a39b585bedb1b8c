/*
 * Drives bulk-edit bootstrapping end to end. A ListProvider hands over parameter lists, or throws
 * its Fault, to a BulkEditBootstrapper whose view model factory wraps each parameter through the
 * renderer's Parameters. The returned top-level menu fills BulkEditParameterListToView when
 * InitializeAsync runs. The tests check what the menu lists, how it follows marking and unmarking,
 * how it reports an empty or failing provider, which layout rule is picked, how the list handler
 * treats repeated and blank keys, and how error states reach a parent. Each test builds its own
 * Renderer and provider, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UidRendererImplementations.Tests;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.BulkEdit.Bootstrapping;
using Velledex.DeviceUI.BulkEdit.Common;
using Velledex.DeviceUI.BulkEdit.Common.Behavior;
using Velledex.DeviceUI.BulkEdit.Implementation.Factories;
using Velledex.DeviceUI.BulkEdit.Implementation.Layout;
using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace BulkEdit.Tests
{
    /// <summary>
    /// Bulk edit as the device screens join it (063's BulkEditNodeModelHandler): 065's bootstrappers
    /// build 067's top-level view models over the renderer's parameter view models (071/072 through
    /// 097), for the other parameters and for the parameters marked for transfer.
    /// </summary>
    public class BulkEditTests
    {
        /// <summary>
        /// Returns a new node on each call, so two calls give two distinct objects; the
        /// list-handler test relies on this when it checks which of two nodes under the same key
        /// was kept.
        /// </summary>
        private static FakeParameterNode Pv() => new FakeParameterNode("PV_UPPER", "Upper range value", VariableTypeEnum.Float);

        private static FakeParameterNode Tag() => new FakeParameterNode("TAG", "Tag", VariableTypeEnum.Ascii);

        /// <summary>
        /// The factory is built over the same renderer.Parameters that the marking test later uses
        /// to create a view model by hand, so view models from both paths come from one source; the
        /// host callback does nothing.
        /// </summary>
        private static IBulkEditUidRenderer Bootstrap(Renderer renderer, BulkEditType type, ListProvider provider)
        {
            var bootstrapper = new BulkEditBootstrapper(renderer.Logger);
            return bootstrapper.Bootstrap(type, new BulkEditParameterViewModelFactory(renderer.Parameters), provider, new HostCallback());
        }

        [Fact]
        public async Task OtherParametersBootstrapListsTheProvidersParametersForBulkEditAndSubscribesThem()
        {
            var renderer = new Renderer();
            var provider = new ListProvider { Other = new List<IParameterBase> { Pv(), Tag() } };

            // 063 asks with BulkEditType.Other.
            var menu = Assert.IsType<TopLevelBulkEditOtherParametersMenuViewModel>(Bootstrap(renderer, BulkEditType.Other, provider));
            // Success or failure comes back in the returned status rather than as an exception;
            // the failing-provider test relies on the same.
            var status = await menu.InitializeAsync();

            Assert.True(status.IsSuccessful);
            Assert.Equal(ItemState.Running, menu.State);
            // The ids are sorted before comparing, so the check holds whatever order the menu
            // lists them in.
            Assert.Equal(new[] { "PV_UPPER", "TAG" }, menu.BulkEditParameterListToView.Select(p => p.ParameterRendererViewModel.ParameterReferenceId).OrderBy(id => id));
            // Every listed view model must come back flagged IsForBulkEdit, though the provider
            // handed over plain parameter nodes.
            Assert.All(menu.BulkEditParameterListToView, p => Assert.True(p.ParameterRendererViewModel.IsForBulkEdit));
            // The menu takes its path from the provider, here the fixed value of
            // ListProvider.NodeBrowsePath.
            Assert.Equal("/Device/Block", menu.NodeBrowsePath);

            // Listing again shows the view models already tracked.
            var shown = menu.BulkEditParameterListToView.ToList();
            Assert.True((await menu.InitializeAsync()).IsSuccessful);
            Assert.All(menu.BulkEditParameterListToView, p => Assert.Contains(p, shown));
        }

        [Fact]
        public async Task ForTransferBootstrapListsTheMarkedParametersAndFollowsMarkingAndUnmarking()
        {
            var renderer = new Renderer();
            // Only ForTransfer is set, so GetOtherParameters on this provider would return null.
            var provider = new ListProvider { ForTransfer = new List<IParameterBase> { Pv() } };

            var menu = Assert.IsType<TopLevelBulkEditForTransferMenuViewModel>(Bootstrap(renderer, BulkEditType.ForTransfer, provider));
            Assert.True((await menu.InitializeAsync()).IsSuccessful);
            Assert.Equal("PV_UPPER", Assert.Single(menu.BulkEditParameterListToView).ParameterRendererViewModel.ParameterReferenceId);

            // The host forwards a parameter the user marks for transfer on another screen.
            var tag = renderer.Parameters.CreateParameterViewModel(Tag());
            var host = (IIsMarkedForTransferParameterHostCallback)menu;
            await host.ParameterMarkedForEditCheckedAsync(tag);
            // Marking the same view model twice still leaves two entries, PV_UPPER and TAG, so a
            // repeated mark adds nothing.
            await host.ParameterMarkedForEditCheckedAsync(tag);
            Assert.Equal(2, menu.BulkEditParameterListToView.Count);
            Assert.True(tag.IsForBulkEdit);

            // Unmarking removes TAG again. A second unmark of a parameter no longer listed does
            // not throw and leaves PV_UPPER in place.
            await host.ParameterMarkedForEditUncheckedAsync(tag);
            Assert.Equal("PV_UPPER", Assert.Single(menu.BulkEditParameterListToView).ParameterRendererViewModel.ParameterReferenceId);
            await host.ParameterMarkedForEditUncheckedAsync(tag);
            Assert.True(menu.HasParameters());
        }

        [Fact]
        public async Task InitializeWithNoParametersSucceedsEmptyAndAFailingProviderGivesAFailedStatus()
        {
            var renderer = new Renderer();

            // A ListProvider with nothing set returns null from both getters, so this case covers
            // a null list and the next case an empty one. Both must initialise successfully and
            // leave the menu without parameters.
            var none = Bootstrap(renderer, BulkEditType.OtherParameters, new ListProvider());
            Assert.True((await none.InitializeAsync()).IsSuccessful);
            Assert.False(((TopLevelBulkEditMenuViewModel)none).HasParameters());

            var empty = Bootstrap(renderer, BulkEditType.TransferParameters, new ListProvider { ForTransfer = new List<IParameterBase>() });
            Assert.True((await empty.InitializeAsync()).IsSuccessful);
            Assert.False(((TopLevelBulkEditMenuViewModel)empty).HasParameters());

            // Fault makes both getters throw. InitializeAsync still returns, with IsSuccessful
            // false and the exception in StatusData; Assert.IsType demands that exact type.
            var failing = Bootstrap(renderer, BulkEditType.OtherParameters, new ListProvider { Fault = new InvalidOperationException("data source gone") });
            var status = await failing.InitializeAsync();
            Assert.False(status.IsSuccessful);
            Assert.IsType<InvalidOperationException>(status.StatusData);
        }

        [Fact]
        public async Task RendererBootstrapperBuildsTheBulkEditMenuWithTheBulkEditLayoutRule()
        {
            var renderer = new Renderer();
            var device = new FakeDeviceTypeInfo();
            var menu = new FakeMenu("Transfer", new FakeGroup("Process", Pv(), Tag()));

            var bootstrapper = new BulkEditRendererBootstrapper(renderer.Logger, device, device, device, renderer.Events, Protocol.Hart, ViewDataSource.Offline, false);
            // The menu goes in through its IUidBase interface; the label checked below is the
            // first argument given to FakeMenu.
            var top = Assert.IsType<BulkEditLayoutTopLevelMenuViewModel>(bootstrapper.Bootstrap((IUidBase)menu, LayoutFormat.Table, renderer.Logger, new FakeHostServices(), new BulkEditRendererBehavior(true, false, true, true)));
            await top.InitializeAsync();

            // The rule follows the LayoutFormat passed to Bootstrap, Table here.
            Assert.IsType<BulkEditTableLayoutRule>(top.LayoutRule);
            Assert.Equal("Transfer", top.Label);
        }

        [Fact]
        public void LayoutRuleProviderGivesTheBulkEditRuleOfAFormatAndTheDefaultRuleForAnyOther()
        {
            var provider = new BulkEditLayoutRuleFactoryProvider();

            // The no-rowbreak format maps to its own bulk-edit rule. That rule reports the same
            // format and has RowbreakOnNonInlineImages off.
            var legacy = Assert.IsType<BulkEditCyvovanWithNoRowbreakAfterNonInlineImageLayoutRule>(provider.GetLayoutRuleFactory(LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage).CreateLayoutRule());
            Assert.Equal(LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage, legacy.LayoutFormatRule);
            Assert.False(legacy.RowbreakOnNonInlineImages);
            Assert.IsType<BulkEditCyvovanLayoutRule>(provider.GetLayoutRuleFactory(LayoutFormat.Cyvovan).CreateLayoutRule());
            Assert.IsType<BulkEditNonEddlLayoutRule>(provider.GetLayoutRuleFactory(LayoutFormat.NonEddl).CreateLayoutRule());
            Assert.IsType<BulkEditWriteAsOneLayoutRule>(provider.GetLayoutRuleFactory(LayoutFormat.WriteAsOne).CreateLayoutRule());
            // Compare has no bulk-edit rule of its own in these checks, so it gets
            // BulkEditDefaultLayoutRule.
            Assert.IsType<BulkEditDefaultLayoutRule>(provider.GetLayoutRuleFactory(LayoutFormat.Compare).CreateLayoutRule());
        }

        [Fact]
        public void ListHandlerKeepsTheFirstParameterOfAKeyAndRefusesBlankKeys()
        {
            var handler = new BulkEditParameterViewModelListHandler();
            var pv = Pv();
            handler.Add("PV_UPPER", pv);
            // The second Add under PV_UPPER is ignored: GetParameter still returns the first node,
            // and the count stays 2 (PV_UPPER and TAG).
            handler.Add("PV_UPPER", Tag());
            handler.Add("TAG", Tag());

            Assert.Same(pv, handler.GetParameter("PV_UPPER"));
            Assert.Equal(2, handler.GetParameters().Count);
            // Removing the same key twice does not throw, and a missing key then reads as null.
            handler.Remove("TAG");
            handler.Remove("TAG");
            Assert.Null(handler.GetParameter("TAG"));
            Assert.Equal(new[] { "PV_UPPER" }, handler.GetParametersDictionary().Keys);

            // A whitespace key, a null parameter and an empty lookup key all throw
            // ArgumentNullException, not a plain ArgumentException.
            Assert.Throws<ArgumentNullException>(() => handler.Add(" ", pv));
            Assert.Throws<ArgumentNullException>(() => handler.Add("X", null));
            Assert.Throws<ArgumentNullException>(() => handler.GetParameter(""));
        }

        [Fact]
        public async Task ErrorStatesFromTheParametersAreCollectedAndTheMenusOwnStateGoesToItsParentOnce()
        {
            var renderer = new Renderer();
            var menu = (TopLevelBulkEditMenuViewModel)Bootstrap(renderer, BulkEditType.Other, new ListProvider { Other = new List<IParameterBase> { Pv() } });
            await menu.InitializeAsync();
            var parent = new ParentCallback();
            // The parent is attached only after initialise, so it records only the notifications
            // sent from here on.
            menu.SetErrorNotificationCallback(parent);

            // Setting the same state twice must reach the parent only once, as a single
            // one-element array.
            menu.SetErrorState(ErrorState.ErrorReading);
            menu.SetErrorState(ErrorState.ErrorReading);
            Assert.Equal(new[] { ErrorState.ErrorReading }, Assert.Single(parent.Notified));

            var parameter = menu.BulkEditParameterListToView[0].ParameterRendererViewModel;
            // A parameter view model is accepted as the notifying item; any other object, such as
            // the string below, throws ArgumentException.
            menu.OnErrorNotify(new[] { ErrorState.Commfail }, parameter);
            Assert.Throws<ArgumentException>(() => menu.OnErrorNotify(new[] { ErrorState.Commfail }, "not a parameter"));
        }

        /// <summary>Test double of the host's list provider (063's screen content view model hands one over).</summary>
        private sealed class ListProvider : IBulkEditParameterViewModelListProvider
        {
            public List<IParameterBase> Other { get; set; }

            public List<IParameterBase> ForTransfer { get; set; }

            /// <summary>
            /// When set, Fault takes precedence over both lists: each getter throws it instead of
            /// returning a list.
            /// </summary>
            public Exception Fault { get; set; }

            public string NodeBrowsePath => "/Device/Block";

            public List<IParameterBase> GetOtherParameters() => Fault != null ? throw Fault : Other;

            public List<IParameterBase> GetForTransferParameters() => Fault != null ? throw Fault : ForTransfer;

            public void Dispose()
            {
            }
        }

        /// <summary>Test double of the host screen.</summary>
        private sealed class HostCallback : IBulkEditHostCallback
        {
        }

        /// <summary>Test double of the menu's parent: records what it is told.</summary>
        private sealed class ParentCallback : IItemErrorCallback
        {
            public List<ErrorState[]> Notified { get; } = new List<ErrorState[]>();

            /// <summary>
            /// This parent has no parent of its own to pass errors on to.
            /// </summary>
            public IItemErrorCallback ErrorCallback => null;

            /// <summary>
            /// State changes are ignored; only OnErrorNotify calls are recorded.
            /// </summary>
            public void SetErrorState(ErrorState errorState, bool willNotify = true)
            {
            }

            public void SetErrorNotificationCallback(IItemErrorCallback cb)
            {
            }

            /// <summary>
            /// ToArray copies the states at the time of the call, so the record cannot change with
            /// the caller's sequence; the item itself is not kept.
            /// </summary>
            public void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T itemViewModel) => Notified.Add(errorStates.ToArray());
        }
    }
}
