using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace UidLayout.Tests
{
    /// <summary>Test double of ILogger: keeps the entries.</summary>
    internal sealed class ListLogger : ILogger
    {
        public List<LogEntry> Entries { get; } = new List<LogEntry>();

        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry) => Entries.Add(entry);

        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Add(entry);
    }

    /// <summary>A laid-out item (a field, chart ...) of the given size, named for the assertions.</summary>
    internal class Field : IItemViewModel, ILayoutItem
    {
        public Field(string name, ushort xSpan = 1, ushort ySpan = 1)
        {
            Name = name;
            XSpanCount = xSpan;
            YSpanCount = ySpan;
        }

        public string Name { get; }
        public ushort XSpanCount { get; }
        public ushort YSpanCount { get; }
        public ItemState State { get; set; }
        public Status Status => null;
        public bool IsReadOnly { get; set; }
        public bool IsForBulkEdit { get; set; }
        public ViewDataSource View { get; set; }
        public bool IsWriteAsOnePopupAllowed { get; set; }
        public ILayoutRule LayoutRule { get; set; }
        public void Dispose() { }
        public override string ToString() => Name;
    }

    /// <summary>Test double of a row break item (as 072's RowBreakViewModel: no span).</summary>
    internal sealed class RowBreak : Field, IRowBreak
    {
        public RowBreak() : base("RB", 0, 0) { }
    }

    /// <summary>Test double of a column break item.</summary>
    internal sealed class ColumnBreak : Field, IColumnBreak
    {
        public ColumnBreak() : base("CB", 0, 0) { }
    }
}
