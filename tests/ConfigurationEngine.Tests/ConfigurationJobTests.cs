/*
 * Integration tests that drive the configuration engine against a simulated HART device through
 * its asynchronous Begin/End API. One EngineFixture is shared by every test in the class: its
 * manager, settings, prompts and notification log. Tests that write therefore put the device back
 * in a finally block, by committing the old value or by discarding the edit. Writes go to the Edit
 * workspace and reach the device only on commit. To see what the device really holds, ReadFresh
 * opens a separate configuration rather than trusting the shared manager's cache. Methods are run
 * through a prompt callback whose Prompted event reports their states and prompts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace ConfigurationEngine.Tests
{
    /// <summary>
    /// The configuration engine's jobs on the simulated HART device PT-301, through DeviceHost's stack:
    /// ConfigurationBootStrapper -> ConfigurationFactory.CreateConfiguration -> ConfigurationManager.
    /// </summary>
    public class ConfigurationJobTests : IClassFixture<EngineFixture>
    {
        /// <summary>
        /// Item ids of the description's variables and of its process-variables menu. They are used
        /// as the last element of compound keys.
        /// </summary>
        private const uint Pressure = 0x4014, PvUnit = 0x4013, LoopCurrent = 0x4015, ProcessVariablesMenu = 0x3004;

        private readonly EngineFixture _engine;

        public ConfigurationJobTests(EngineFixture engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// Builds a reference whose compound key has a single Variable element; the same key is
        /// passed for both key arguments.
        /// </summary>
        private static IdedValueItemReferenceIdentifier Variable(uint itemId)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId) });
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        /// <summary>
        /// Looked up on every use rather than stored, so it always comes from the fixture's current
        /// manager.
        /// </summary>
        private WorkspaceHandle Device => _engine.Manager.GetWorkspaceHandle(WorkspaceId.Device);

        /// <summary>The device's parameter set by symbol, as the configuration manager lists it.</summary>
        private Dictionary<string, ParameterReference> Parameters()
        {
            var manager = _engine.Manager;
            // EngineFixture.Call takes the Begin call as a lambda over callback and state plus the
            // matching End method, and hands back the End method's result.
            var set = EngineFixture.Call(
                (cb, s) => manager.BeginGetParameterSet(new GetParameterSetSpecifier(new ConfigurationReferenceIdentifier(), EngineFixture.NewContext()), cb, s),
                manager.EndGetParameterSet);
            Assert.True(set.Status.IsSuccessful, set.Status.ToString());
            // ToDictionary throws if two parameters share a name, and Cast throws if any entry is
            // not a ParameterReference. Either would fail every test that uses this method.
            return set.Parameters.Cast<ParameterReference>().ToDictionary(p => p.ParameterName);
        }

        /// <summary>
        /// Reads from the Device workspace; whether the device itself is asked or the manager's
        /// cache answers is left to the engine.
        /// </summary>
        private GetValueResult Read(DdItemReferenceIdentifier item)
        {
            var manager = _engine.Manager;
            return EngineFixture.Call((cb, s) => manager.BeginGetValue(new GetValueSpecifier(item, Device, EngineFixture.NewContext()), cb, s), manager.EndGetValue);
        }

        private List<AttributeResult> Attributes(DdItemReferenceIdentifier item, params AttributeNameEnum[] names)
        {
            var manager = _engine.Manager;
            var result = EngineFixture.Call(
                (cb, s) => manager.BeginGetAttributes(new GetAttributesSpecifier(item, Device, names.Select(n => new AttributeSpecifier(n)), EngineFixture.NewContext()), cb, s),
                manager.EndGetAttributes);
            // Only the call as a whole is asserted here; each AttributeResult carries its own
            // status, which the callers check.
            Assert.True(result.Status.IsSuccessful, result.Status.ToString());
            return result.AttributeResults.ToList();
        }

        [Fact]
        public void CreateConfiguration_ForTheHartDevice_GivesItsConfigurationManager()
        {
            Assert.True(_engine.Created.Status.IsSuccessful, _engine.Created.Status.ToString());
            Assert.NotNull(_engine.Manager);
        }

        [Fact]
        public void CreateConfiguration_ForADeviceWithoutDescription_GivesUnrecoverableScenario()
        {
            // a HART device of the host's whose package service has no description path
            var hsi = _engine.Settings.Hsis.Single(h => h.Devices.Any(d => d.Id == EngineFixture.Device));
            // This adds to the fixture's shared settings, so PT-302 stays listed for the rest of
            // the class.
            hsi.Devices.Add(new DeviceSettings { Id = "PT-302", HsiSid = hsi.Sid, Settings = hsi.Devices[0].Settings, Protocol = "HART", ManufacturerId = 0x1A });

            var created = _engine.Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(
                new Velledex.CCS.Common.Data.View.DeviceOnlineView(new SystemId("PT-302")), EngineFixture.NewContext(), _engine.Prompts, null));

            Assert.False(created.Status.IsSuccessful);
            Assert.Equal(StatusCodes.ConfigurationStatusCode.UnrecoverableScenario, created.Status.StatusData);
            Assert.Null(created.ConfigurationManager);
        }

        [Fact]
        public void Browse_TopLevelMenus()
        {
            var manager = _engine.Manager;
            // The top-level menus are asked for relative to a variable reference, here the
            // pressure variable.
            var menus = EngineFixture.Call(
                (cb, s) => manager.BeginGetTopLevelMenus(new GetTopLevelMenuSpecifier(Variable(Pressure), EngineFixture.NewContext()), cb, s),
                manager.EndGetTopLevelMenus);
            Assert.True(menus.Status.IsSuccessful, menus.Status.ToString());
            Assert.NotEmpty(menus.Menus);
        }
    
        [Fact]
        public void Browse_AMenusChildren_AreItsItems()
        {
            // the items of a menu are the children of its Items keyword child, asked as the information model's menu nodes ask
            var menu = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Menu, new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Menu, ProcessVariablesMenu)
            }));
            var manager = _engine.Manager;
            var keyword = EngineFixture.Call(
                (cb, s) => manager.BeginGetChildByAttributeKeyword(new GetChildByAttributeKeywordSpecifier(menu, Device, AttributeKeyword.Items, EngineFixture.NewContext()), cb, s),
                manager.EndGetChildByAttributeKeyword);
            Assert.True(keyword.Status.IsSuccessful, keyword.Status.ToString());
            var items = keyword.Child.Identifier;
            // The keyword child's key is the menu's key followed by an Items element, so its
            // children are the entries listed under the menu's items.
            Assert.Equal(new[] { ItemTypeEnum.Menu, ItemTypeEnum.Items }, ((IDdAttributeAccessIdentifier)items).AttributeAccessKey.KeyElements.Select(e => e.ItemType).ToArray());
            var children = EngineFixture.Call(
                (cb, s) => manager.BeginGetChildren(new GetChildrenSpecifier(items, Device, EngineFixture.NewContext()), cb, s), manager.EndGetChildren);

            Assert.True(children.Status.IsSuccessful, children.Status.ToString());
            var entries = children.Children.Cast<Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference>().ToList();
            // The three variables must come back in the order the menu lists them, compared by the
            // last key element of each entry.
            Assert.Equal(new[] { Pressure, PvUnit, LoopCurrent },
                entries.Select(e => ((IdedItemReferenceIdentifier)e.Identifier).AttributeAccessKey.KeyElements.Last().ItemId));
            Assert.All(entries, e => Assert.IsType<Variable>(e.DdItem));
            // Only the first entry (pressure) is checked for being both read-only and a display
            // value.
            Assert.True(entries[0].Qualifier.HasFlag(ItemQualifierEnum.ReadOnlyItem) && entries[0].Qualifier.HasFlag(ItemQualifierEnum.DisplayValueItem));
        }

        [Fact]
        public void Browse_TheParameterSet_ListsTheDevicesVariables()
        {
            var parameters = Parameters();

            Assert.Contains("pressure", parameters.Keys);
            Assert.Contains("tag", parameters.Keys);
            // The parameter found by symbol must resolve to the same item id that the menu and the
            // Variable helper use.
            Assert.Equal(Pressure, ((IdedItemReferenceIdentifier)parameters["pressure"].Identifier).AttributeAccessKey.KeyElements.Last().ItemId);
            Assert.All(parameters.Values, p => Assert.IsType<Variable>(p.DdItem));
        }

        [Fact]
        public void Attributes_OfThePv_GiveItsLabelAndRange()
        {
            var results = Attributes(Parameters()["pressure"].Identifier, AttributeNameEnum.Label, AttributeNameEnum.MinMaxValues);

            var label = results.Single(r => r.AttributeName == AttributeNameEnum.Label);
            Assert.True(label.Status.IsSuccessful, label.Status.ToString());
            Assert.Equal("Pressure", label.Value);
            var range = results.Single(r => r.AttributeName == AttributeNameEnum.MinMaxValues);
            Assert.True(range.Status.IsSuccessful, range.Status.ToString());
            var pair = Assert.Single((IEnumerable<MinMaxPair>)range.Value);
            Assert.Equal(-100.0, Convert.ToDouble(pair.MinValue));
            Assert.Equal(400.0, Convert.ToDouble(pair.MaxValue));
        }

        [Fact]
        public void Attributes_VariableTypes_OfTheDescriptionsTypes()
        {
            var parameters = Parameters();
            // A local helper that asks for one attribute of one parameter and casts its value to
            // VariableTypeEnum.
            VariableTypeEnum TypeOf(string symbol) => (VariableTypeEnum)Attributes(parameters[symbol].Identifier, AttributeNameEnum.VariableType)
                .Single(r => r.AttributeName == AttributeNameEnum.VariableType).Value;

            Assert.Equal(VariableTypeEnum.Float, TypeOf("pressure"));
            Assert.Equal(VariableTypeEnum.PackedAscii, TypeOf("tag"));
            Assert.Equal(VariableTypeEnum.Date, TypeOf("date"));
            Assert.Equal(VariableTypeEnum.BitEnumerated, TypeOf("device_status"));
            Assert.Equal(VariableTypeEnum.Enumerated, TypeOf("pv_unit"));
        }

        [Fact]
        public void Attributes_AMenusStyle_IsTheStyleItsDescriptionStates()
        {
            // the root menu as the top-level menus give it, its sub-menus as its Items child lists them (the information
            // model's UID generation asks each of them for its style)
            var manager = _engine.Manager;
            // Asserts the attribute's own status, since Attributes only checks the call as a
            // whole.
            MenuStyleEnum StyleOf(DdItemReferenceIdentifier menu)
            {
                var style = Attributes(menu, AttributeNameEnum.MenuStyle).Single(r => r.AttributeName == AttributeNameEnum.MenuStyle);
                Assert.True(style.Status.IsSuccessful, style.Status.ToString());
                return (MenuStyleEnum)style.Value;
            }
            var root = EngineFixture.Call(
                (cb, s) => manager.BeginGetTopLevelMenus(new GetTopLevelMenuSpecifier(Variable(Pressure), EngineFixture.NewContext()), cb, s),
                manager.EndGetTopLevelMenus).Menus.Single(m => ((Menu)m.DdItem).Name == "device_root_menu");
            var items = EngineFixture.Call(
                (cb, s) => manager.BeginGetChildByAttributeKeyword(new GetChildByAttributeKeywordSpecifier(root.Identifier, Device, AttributeKeyword.Items, EngineFixture.NewContext()), cb, s),
                manager.EndGetChildByAttributeKeyword).Child.Identifier;
            var subMenus = EngineFixture.Call(
                (cb, s) => manager.BeginGetChildren(new GetChildrenSpecifier(items, Device, EngineFixture.NewContext()), cb, s), manager.EndGetChildren)
                .Children.Where(c => c.DdItem is Menu).ToList();

            Assert.Equal(MenuStyleEnum.Window, StyleOf(root.Identifier));
            Assert.Equal(new[] { "device_information_menu", "range_menu" }, subMenus.Select(m => ((Menu)m.DdItem).Name));
            Assert.Equal(MenuStyleEnum.Page, StyleOf(subMenus[0].Identifier));
            Assert.Equal(MenuStyleEnum.Group, StyleOf(subMenus[1].Identifier));
        }

        [Fact]
        public void ReadOnline_ThePvTagAndDate_AsTheSimulatedDeviceHoldsThem()
        {
            var parameters = Parameters();

            var pv = Read(parameters["pressure"].Identifier);
            Assert.True(pv.Status.IsSuccessful, pv.Status.ToString());
            Assert.Equal(QualityEnum.Good, pv.Value.Quality.Quality);
            Assert.InRange(Convert.ToDouble(pv.Value.Data), 45.0, 55.0);   // the simulated device's triangle wave

            var tag = Read(parameters["tag"].Identifier);
            Assert.True(tag.Status.IsSuccessful, tag.Status.ToString());
            // TrimEnd drops trailing padding, so the comparison does not depend on the field's
            // stored length.
            Assert.Equal("PT-301", Convert.ToString(tag.Value.Data).TrimEnd());

            var date = Read(parameters["date"].Identifier);
            Assert.True(date.Status.IsSuccessful, date.Status.ToString());
            Assert.Equal(new DateTime(2024, 3, 15), date.Value.Data);
        }
    
        /// <summary>
        /// A BlockingCollection lets the test thread wait, with a timeout, for publications that
        /// arrive from the engine's polling threads.
        /// </summary>
        private sealed class Publications : IConfigurationPublishing
        {
            public readonly System.Collections.Concurrent.BlockingCollection<PublishResult> Received = new System.Collections.Concurrent.BlockingCollection<PublishResult>();

            public void Publish(PublishResult publishResult) => Received.Add(publishResult);
        }

        [Fact]
        public void Subscribe_ThePv_PublishesItsChangesAsTheSchedulerPollsIt()
        {
            var manager = _engine.Manager;
            var pv = Parameters()["pressure"].Identifier;
            var publications = new Publications();
            // The subscription names this test's Publications object as its receiver and "pv" as
            // its label.
            var subscribed = EngineFixture.Call(
                (cb, s) => manager.BeginSubscribeValue(new SubscribeValueSpecifier(new SystemId(EngineFixture.Device), pv, Device, 1000, publications, "pv", EngineFixture.NewContext()), cb, s),
                manager.EndSubscribeValue);
            Assert.True(subscribed.Status.IsSuccessful, subscribed.Status.StatusData + "");

            // the simulated device's PV is a triangle wave: each poll finds a new value and publishes it
            var values = new HashSet<double>();
            var until = DateTime.UtcNow + EngineFixture.Timeout;
            // The remaining time is clamped to zero because TryTake throws on a negative timeout
            // other than an infinite one. Once the deadline passes, the loop stops as soon as the
            // queue is empty.
            while (values.Count < 2 && publications.Received.TryTake(out var published, until - DateTime.UtcNow < TimeSpan.Zero ? TimeSpan.Zero : until - DateTime.UtcNow))
            {
                // Every publication must belong to this subscription and to no other.
                Assert.Equal(subscribed.SubscriptionId, published.SubscriptionId);
                // the value the poll left in the cache (a read with no age limit goes to no device)
                var value = EngineFixture.Call((cb, s) => manager.BeginGetValue(new GetValueSpecifier(pv, Device, new Velledex.CCS.Common.Contexts.CallContext(new UserContext("operator"), "en", uint.MaxValue, "operator")), cb, s), manager.EndGetValue);
                Assert.True(value.Status.IsSuccessful, value.Status.StatusData + "");
                values.Add(Convert.ToDouble(value.Value.Data));
            }

            // The failure message reports how many distinct values arrived before the timeout.
            Assert.True(values.Count >= 2, "the subscription published " + values.Count + " value(s) of the PV");
        }

        /// <summary>Runs the description's method write_message_method with the given prompt answers; gives the state it ended in.</summary>
        private ActionStateEnum RunMethod(ActionConfigureCallback prompts)
        {
            var manager = _engine.Manager;
            // The method is looked up by name on the configuration reference, in the Device
            // workspace.
            var method = EngineFixture.Call(
                (cb, s) => manager.BeginGetActionByName(new GetActionByNameSpecifier(new ConfigurationReferenceIdentifier(), Device, "write_message_method", EngineFixture.NewContext()), cb, s),
                manager.EndGetActionByName);
            Assert.True(method.Status.IsSuccessful, method.Status.StatusData + "");

            // the method's end reaches the host as its last state
            var ended = new System.Collections.Concurrent.BlockingCollection<ActionStateEnum>();
            // The handler is attached before the invoke, so even a method that ends at once cannot
            // finish before the test is listening.
            prompts.Prompted += p =>
            {
                // Running states are skipped; the first non-running state update counts as the
                // method's end.
                if (p is UpdateStateConfigureSpecifer && p.ActionState != ActionStateEnum.Running)
                {
                    ended.Add(p.ActionState);
                }
            };
            var invoked = EngineFixture.Call(
                (cb, s) => manager.BeginInvokeAction(new InvokeActionSpecifier((DdItemReferenceIdentifier)method.Action.Identifier, Device, prompts, null, EngineFixture.NewContext()), cb, s),
                manager.EndInvokeAction);
            // A successful invoke only means the method started; its outcome arrives later through
            // the prompts.
            Assert.True(invoked.Status.IsSuccessful, invoked.Status.StatusData + "");
            Assert.True(ended.TryTake(out var state, EngineFixture.Timeout), "the method did not end");
            return state;
        }

        [Fact]
        public void Method_RunsItsStepsThroughTheHostsPromptsAndSendsItsCommand()
        {
            var counter = Parameters()["config_change_counter"].Identifier;
            // Read through a fresh configuration, so the baseline is the device's counter and not
            // a cached value.
            var before = Convert.ToUInt64(ReadFresh(counter).Value.Data);
            var prompts = new ActionConfigureCallback();

            Assert.Equal(ActionStateEnum.Completed, RunMethod(prompts));

            // The first prompt that is not a state update must be the acknowledgement that shows
            // the device's message.
            var acknowledge = Assert.IsType<AcknowledgementRequestConfigureSpecifier>(prompts.Prompts.First(p => !(p is UpdateStateConfigureSpecifer)));
            Assert.Contains("SIMULATED", acknowledge.Prompt);          // %{message}: the device's message, asked of the host
            // The method is expected to ask the host for exactly one parameter input.
            Assert.Single(prompts.Prompts.OfType<ParameterInputRequestConfigureSpecifier>());
            // command 17 reached the device, which counts each write as a configuration change
            Assert.True(Convert.ToUInt64(ReadFresh(counter).Value.Data) > before);
        }

        [Fact]
        public void Method_CancelledAtItsFirstPrompt_EndsWithoutItsCommand()
        {
            var manager = _engine.Manager;
            var counter = Parameters()["config_change_counter"].Identifier;
            var before = Convert.ToUInt64(ReadFresh(counter).Value.Data);
            var prompts = new ActionConfigureCallback();
            var cancelled = new System.Collections.Concurrent.BlockingCollection<CancelActionResult>();
            // The cancel is issued from inside the Prompted handler, while the method waits at its
            // acknowledgement prompt. Its result is queued for the test thread to check.
            prompts.Prompted += p =>
            {
                if (p is AcknowledgementRequestConfigureSpecifier)
                {
                    cancelled.Add(EngineFixture.Call((cb, s) => manager.BeginCancelAction(new CancelActionSpecifier(p.ActionId, EngineFixture.NewContext()), cb, s), manager.EndCancelAction));
                }
            };

            Assert.Equal(ActionStateEnum.Aborted, RunMethod(prompts));

            Assert.True(cancelled.TryTake(out var cancel, EngineFixture.Timeout), "the cancel did not end");
            Assert.True(cancel.Status.IsSuccessful, cancel.Status.StatusData + "");
            // Because the method was cancelled before reaching its input step, no input prompt and
            // no write happen; the counter must be unchanged.
            Assert.Empty(prompts.Prompts.OfType<ParameterInputRequestConfigureSpecifier>());
            Assert.Equal(before, Convert.ToUInt64(ReadFresh(counter).Value.Data));
        }

        [Fact]
        public void ConfigChange_AfterACommit_IsReportedAndTheDevicesFlagReset()
        {
            var parameters = Parameters();
            var counter = parameters["config_change_counter"].Identifier;
            var message = parameters["message"].Identifier;
            var before = Convert.ToUInt64(ReadFresh(counter).Value.Data);
            // The original message is read through the shared manager so that the finally block
            // can restore it.
            var original = Read(message).Value.Data;
            try
            {
                Assert.True(Set(message, "CONFIGURATION CHANGED").Status.IsSuccessful);
                var commit = Commit();
                Assert.True(commit.Status.IsSuccessful, commit.Status.StatusData + "");

                // the monitor saw the device's new counter; command 38 reset the device's configuration-changed flag
                Assert.Contains(_engine.Stack.Notifications.GetReported().OfType<ConfigChangeCounterChangedEvent>(), e => Convert.ToUInt64(e.ParameterValue.Value) > before);
                var status = ReadFresh(parameters["device_status"].Identifier);
                Assert.True(status.Status.IsSuccessful, status.Status.StatusData + "");
                // The status is read fresh from the device, and bit 0x40 of the value must be
                // clear.
                Assert.Equal(0UL, Convert.ToUInt64(status.Value.Data) & 0x40);
            }
            finally
            {
                // The results are ignored: cleanup must run even when the asserts above failed.
                Set(message, original);
                Commit();
            }
        }

        [Fact]
        public void Write_AValueOutsideTheRange_IsRefusedByTheValidator()
        {
            var upper = Parameters()["upper_range_value"].Identifier;
            try
            {
                // The value is given as a float; the test expects the write to fail because of the
                // range check.
                var set = Set(upper, 1000.0f);

                Assert.False(set.Status.IsSuccessful);
                Assert.Equal(StatusCodes.ConfigurationStatusCode.WriteVariableFailure, set.Status.StatusData);
            }
            finally
            {
                var manager = _engine.Manager;
                // The refused edit is discarded, so no pending change is left on the shared
                // manager for later tests.
                EngineFixture.Call((cb, s) => manager.BeginDiscardChanges(new DiscardChangesSpecifier(EngineFixture.NewContext()), cb, s), manager.EndDiscardChanges);
            }
        }

        [Fact]
        public void Write_TheTag_IsCommittedToTheDeviceWithCommand18()
        {
            var parameters = Parameters();
            var tag = parameters["tag"].Identifier;
            try
            {
                Assert.True(Set(tag, "PT-3X1").Status.IsSuccessful);
                var commit = Commit();
                Assert.True(commit.Status.IsSuccessful, commit.Status.StatusData + "");

                // a configuration made afresh reads the device itself, not this one's cache
                Assert.Equal("PT-3X1", Convert.ToString(ReadFresh(tag).Value.Data).TrimEnd());
            }
            finally
            {
                // Restores the tag the other tests expect to read back.
                Set(tag, "PT-301");
                Commit();
            }
        }

        [Fact]
        public void Write_ThePvUnit_ADefinedUnitIsCommittedWithCommand44_AnUndefinedOneIsRefused()
        {
            var unit = Parameters()["pv_unit"].Identifier;
            var before = Convert.ToUInt32(ReadFresh(unit).Value.Data);
            try
            {
                // 9 is expected to be outside the unit's enumeration, and 7 inside it; the refused
                // value leaves nothing that needs committing.
                var undefined = Set(unit, 9u);
                Assert.False(undefined.Status.IsSuccessful);
                Assert.Equal(StatusCodes.ConfigurationStatusCode.InvalidEnumeratedValue, undefined.Status.StatusData);

                Assert.True(Set(unit, 7u).Status.IsSuccessful);
                var commit = Commit();
                Assert.True(commit.Status.IsSuccessful, commit.Status.StatusData + "");
                Assert.Equal(7u, Convert.ToUInt32(ReadFresh(unit).Value.Data));
            }
            finally
            {
                // The unit read before the test is written back and committed, even when the
                // asserts failed.
                Set(unit, before);
                Commit();
            }
        }

        [Fact]
        public void Write_DiscardChanges_DropsAnEdit()
        {
            var descriptor = Parameters()["descriptor"].Identifier;
            // The value is read from the Device workspace before the edit; the comparison after
            // the discard is made against the Edit workspace.
            var before = Convert.ToString(Read(descriptor).Value.Data);

            Assert.True(Set(descriptor, "EDITED").Status.IsSuccessful);
            // Before anything is committed, the edit shows in the Edit workspace only.
            Assert.Equal("EDITED", Convert.ToString(Read(descriptor, WorkspaceId.Edit).Value.Data).TrimEnd());
            var manager = _engine.Manager;
            var discard = EngineFixture.Call((cb, s) => manager.BeginDiscardChanges(new DiscardChangesSpecifier(EngineFixture.NewContext()), cb, s), manager.EndDiscardChanges);

            Assert.True(discard.Status.IsSuccessful, discard.Status.ToString());
            Assert.Equal(before, Convert.ToString(Read(descriptor, WorkspaceId.Edit).Value.Data));
            Assert.Equal("SIM PRESSURE", before.TrimEnd());
        }

        [Fact]
        public void Scan_TheDevice_ReadsItsParametersWithProgress()
        {
            var manager = _engine.Manager;
            // The scan is complete once the End call returns, which is why the progress below must
            // already show it finished.
            var scan = EngineFixture.Call(
                (cb, s) => manager.BeginScanDevice(new ScanDeviceSpecifier(new SystemId(EngineFixture.Device), EngineFixture.NewContext()), cb, s), manager.EndScanDevice);
            Assert.True(scan.Status.IsSuccessful, scan.Status.ToString());

            var progress = EngineFixture.Call(
                (cb, s) => manager.BeginGetScanDeviceProgress(new GetScanDeviceProgressSpecifier(EngineFixture.NewContext()), cb, s), manager.EndGetScanDeviceProgress);
            Assert.True(progress.Status.IsSuccessful, progress.Status.ToString());
            Assert.False(progress.ScanDeviceProgress.IsInProgress);
            Assert.True(progress.ScanDeviceProgress.ScannableParametersCount > 0);
            // Every scannable parameter must have been scanned, and there must be at least one.
            Assert.Equal(progress.ScanDeviceProgress.ScannableParametersCount, progress.ScanDeviceProgress.ScannedParametersCount);
        }

        [Fact]
        public void Scan_WhileAMethodRuns_IsRefusedAndALaterScanRuns()
        {
            var manager = _engine.Manager;
            // A local helper so that the same scan request can be made from inside the prompt
            // handler and again afterwards.
            ScanDeviceResult Scan() => EngineFixture.Call(
                (cb, s) => manager.BeginScanDevice(new ScanDeviceSpecifier(new SystemId(EngineFixture.Device), EngineFixture.NewContext()), cb, s), manager.EndScanDevice);
            ScanDeviceResult refused = null;
            var prompts = new ActionConfigureCallback();
            prompts.Prompted += p =>
            {
                if (p is AcknowledgementRequestConfigureSpecifier)
                {
                    // The scan is tried while the method is paused at its prompt, and the cancel
                    // is sent only after that. By the time RunMethod returns the abort state,
                    // refused has already been set.
                    refused = Scan();
                    EngineFixture.Call((cb, s) => manager.BeginCancelAction(new CancelActionSpecifier(p.ActionId, EngineFixture.NewContext()), cb, s), manager.EndCancelAction);
                }
            };

            Assert.Equal(ActionStateEnum.Aborted, RunMethod(prompts));

            Assert.Equal(StatusCodes.ConfigurationStatusCode.VerifyInProgress, refused.Status.StatusData);
            // After the method has ended, the same scan must succeed, so the refusal lasted only
            // as long as the method ran.
            var scan = Scan();
            Assert.True(scan.Status.IsSuccessful, scan.Status.ToString());
        }

        private SetValueResult Set(DdItemReferenceIdentifier item, object value)
        {
            var manager = _engine.Manager;
            // Writes go to the Edit workspace; the device changes only when Commit runs.
            return EngineFixture.Call(
                (cb, s) => manager.BeginSetValue(new SetValueSpecifier(item, value, manager.GetWorkspaceHandle(WorkspaceId.Edit), EngineFixture.NewContext()), cb, s),
                manager.EndSetValue);
        }

        private CommitChangesResult Commit()
        {
            var manager = _engine.Manager;
            // Commits every pending edit of the shared manager, not only the last one.
            return EngineFixture.Call((cb, s) => manager.BeginCommitChanges(new CommitChangesSpecifier(EngineFixture.NewContext()), cb, s), manager.EndCommitChanges);
        }

        /// <summary>
        /// This overload chooses the workspace; the one-argument Read always reads the Device
        /// workspace.
        /// </summary>
        private GetValueResult Read(DdItemReferenceIdentifier item, WorkspaceId workspace)
        {
            var manager = _engine.Manager;
            return EngineFixture.Call(
                (cb, s) => manager.BeginGetValue(new GetValueSpecifier(item, manager.GetWorkspaceHandle(workspace), EngineFixture.NewContext()), cb, s), manager.EndGetValue);
        }

        private GetValueResult ReadFresh(DdItemReferenceIdentifier item)
        {
            // Each call creates a separate configuration for the same device, so the value does
            // not come from the shared manager's cache.
            var created = _engine.Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(
                new Velledex.CCS.Common.Data.View.DeviceOnlineView(new SystemId(EngineFixture.Device)), EngineFixture.NewContext(), _engine.Prompts, null));
            Assert.True(created.Status.IsSuccessful, created.Status.ToString());
            // This configuration is used for one read only and is disposed in the finally block,
            // if it is disposable.
            var manager = created.ConfigurationManager;
            try
            {
                return EngineFixture.Call(
                    (cb, s) => manager.BeginGetValue(new GetValueSpecifier(item, manager.GetWorkspaceHandle(WorkspaceId.Device), EngineFixture.NewContext()), cb, s),
                    manager.EndGetValue);
            }
            finally
            {
                (manager as IDisposable)?.Dispose();
            }
        }
    }
}
