/*
 * View model for a group container that builds a layout manager from its layout rule, takes its
 * column and row spans from that manager, and turns those spans into minimum and maximum width and
 * height in layout-rule units. CreateLayoutManager has to run before AssignSpanCount, which reads
 * LayoutManager, and CalculateSize reads the span counts that AssignSpanCount sets.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public sealed class GroupContainerViewModel : ContainerViewModel, IGroupViewModel, IContainerLayout
    {
        public bool IsParentGroupBox { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupContainerViewModel" /> class.
        /// </summary>
        /// <param name="uidItem">The uid item.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="hostActionNotificationService">The host actionnotificationservice.</param>
        /// <param name="layoutManagerFactory">The layout manager factory service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public GroupContainerViewModel(
            IUidBase uidItem,
            ILogger logger,
            IActionNotificationService hostActionNotificationService,
            ILayoutManagerFactory layoutManagerFactory,
            IEventAggregator eventAggregator)
            : base(
                uidItem,
                logger,
                hostActionNotificationService,
                layoutManagerFactory,
                eventAggregator,
                false)
        {
            // Each construction writes one Information entry holding only the concrete type name.
            Logger.Log(new LogEntry(string.Format(GetType().Name), TraceEventType.Information));
        }

        /// <summary>
        /// Creates the layout manager.
        /// </summary>
        public void CreateLayoutManager()
        {
            // The manager is built from whatever LayoutRule holds at call time, so a later rule
            // change needs another call.
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        /// <summary>
        /// Calculates the size.
        /// </summary>
        public override void CalculateSize()
        {
            // For example, 3 column spans at a group-within-group span of 100 give a MinWidth of
            // 300.
            MinWidth = Convert.ToUInt32(XSpanCount) * Convert.ToUInt32(LayoutRule.MinimumGroupWithinGroupColumnWidthSpan);
            if (IsParentGroupBox)
            {
                // Inside a parent group box, two margins and two gutters come off, so margin 5 and
                // gutter 10 cut 300 to 270.
                MinWidth -= (uint)((LayoutRule.CellMargin * 2) + (LayoutRule.CellGutter * 2));
            }

            MaxWidth = Convert.ToUInt32(XSpanCount * LayoutRule.MinimumCanvasColumnWidthSpan);
            MinHeight = (uint)(YSpanCount * LayoutRule.MinimumFieldHeight);
            // For example, 2 rows at a field height of 40 give a MinHeight of 80, and a multiplier
            // of 3 gives a MaxHeight of 240.
            MaxHeight = Convert.ToUInt32(MinHeight * LayoutRule.MaximumSpanMultiplier);
        }

        /// <summary>
        /// Assigns the span count.
        /// </summary>
        protected override void AssignSpanCount()
        {
            XSpanCount = LayoutManager.ContainerXSpan;
            // A non-empty item list adds one row to the manager's Y span, so 4 becomes 5; an empty
            // list keeps 4.
            YSpanCount = ItemList.Count > 0 ? (ushort)(LayoutManager.ContainerYSpan + 1) : LayoutManager.ContainerYSpan;
        }

        /// <summary>
        /// The event arguments are ignored; the handler only releases the content processor.
        /// </summary>
        private void BwProcessor_DoWork(DoWorkEventArgs e)
        {
            DisposeContentProcessor();
        }
    }
}
