/*
 * Test doubles for the device model tests: a logger that keeps every entry in a list, an event
 * aggregator that hands out one shared instance per event type, and Moq builders for a HART
 * device's online view. HartDevice.Group builds a top-level functional group whose UID has exactly
 * one item, a layout whose GetLabel returns the given label. View wraps any number of such groups
 * in a view at the fixed path, and OnlineView fills it with four root menus. A test builds the
 * groups first and passes them to View, which reads only each mock's Object.
 */
using System;
using System.Collections.Generic;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;

namespace DeviceModel.Tests
{
    /// <summary>Keeps what the code logs.</summary>
    internal sealed class ListLogger : ILogger
    {
        /// <summary>
        /// Log adds under the list's own lock, but the field is public and tests read it without
        /// the lock, so they should read it only after the code under test has stopped logging.
        /// </summary>
        public readonly List<LogEntry> Entries = new List<LogEntry>();

        /// <summary>
        /// Answers true for every entry, so a caller that asks first never skips one.
        /// </summary>
        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry)
        {
            lock (Entries)
            {
                Entries.Add(entry);
            }
        }

        /// <summary>
        /// The format and its arguments are dropped and only the entry is kept, so tests see the
        /// entry's own message, never the formatted text.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Log(entry);
    }

    /// <summary>The host's event aggregator: one instance per event type.</summary>
    internal sealed class HostEventAggregator : IEventAggregator
    {
        /// <summary>
        /// Keyed by the closed event type; each entry is made on its first request and kept for the
        /// aggregator's life.
        /// </summary>
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            lock (events)
            {
                // The first request for a type makes the event with its parameterless constructor.
                // Later requests, from any thread, get that same instance, so a subscriber and a
                // publisher that ask separately reach the same event.
                if (!events.TryGetValue(typeof(TEventType), out EventBase e))
                {
                    e = Activator.CreateInstance<TEventType>();
                    events.Add(typeof(TEventType), e);
                }

                return (TEventType)e;
            }
        }
    }

    /// <summary>
    /// The client model of a HART device as the screens see it: a view whose top-level functional
    /// groups are the device description's root menus, each with a UID whose first item carries
    /// the menu's label.
    /// </summary>
    internal static class HartDevice
    {
        /// <summary>
        /// The browse path of the device's online view. Every group's path is this plus "/" and its
        /// browse name, e.g. Path + "/diagnostic_root_menu".
        /// </summary>
        public const string Path = "/Objects/DeviceSet/PT-301/Online";

        /// <summary>
        /// With table set, the layout is an IUidTable instead of a plain layout summary. Both
        /// answer GetLabel with the given label, so only the layout's type differs.
        /// </summary>
        public static Mock<ITopLevelFunctionalGroup> Group(string browseName, string label, bool table = false)
        {
            var group = new Mock<ITopLevelFunctionalGroup>();
            group.SetupGet(g => g.BrowseName).Returns(browseName);
            group.SetupGet(g => g.BrowsePath).Returns(Path + "/" + browseName);

            IUidLayoutSummary layout;
            if (table)
            {
                var tableLayout = new Mock<IUidTable>();
                tableLayout.Setup(l => l.GetLabel()).Returns(new SingleResult<string>(label));
                layout = tableLayout.Object;
            }
            else
            {
                var menuLayout = new Mock<IUidLayoutSummary>();
                menuLayout.Setup(l => l.GetLabel()).Returns(new SingleResult<string>(label));
                layout = menuLayout.Object;
            }

            // The UID has exactly one item, the layout, so the label is read from the first item.
            var items = new ResultList<IUidBase>();
            items.AddSingleResult(new SingleResult<IUidBase>(layout));
            var uid = new Mock<IUid>();
            uid.Setup(u => u.GetItems()).Returns(items);
            group.Setup(g => g.GetUid()).Returns(new SingleResult<IUid>(uid.Object));
            return group;
        }

        /// <summary>
        /// Groups are added in the order given, so the view lists them in that order; with no
        /// arguments the list is empty.
        /// </summary>
        public static Mock<IView> View(params Mock<ITopLevelFunctionalGroup>[] groups)
        {
            var view = new Mock<IView>();
            view.SetupGet(v => v.BrowsePath).Returns(Path);
            var list = new ResultList<ITopLevelFunctionalGroup>();
            foreach (var group in groups)
            {
                list.AddSingleResult(new SingleResult<ITopLevelFunctionalGroup>(group.Object));
            }

            view.Setup(v => v.GetTopLevelFunctionalGroups()).Returns(list);
            return view;
        }

        /// <summary>The root menus of the simulated HART device's description.</summary>
        public static Mock<IView> OnlineView() => View(
            Group("device_root_menu", "Configure"),
            Group("process_variables_root_menu", "Process Variables"),
            Group("diagnostic_root_menu", "Diagnostics"),
            Group("maintenance_root_menu", "Service Tools"));
    }
}
