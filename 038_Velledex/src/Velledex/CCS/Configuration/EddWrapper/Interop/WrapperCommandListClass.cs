using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// The commands that read or write one parameter, in the engine's order; a reply without a list
    /// gives an empty one.
    /// </summary>
    public class WrapperCommandListClass : WrapperCommandList
    {
        private readonly List<WrapperCommandListElement> _elements;

        internal WrapperCommandListClass(IEnumerable<WrapperCommandListElement> elements)
        {
            _elements = elements?.ToList() ?? new List<WrapperCommandListElement>();
        }

        public uint CommandListElementCount => (uint)_elements.Count;

        public WrapperCommandListElement GetCommandListElement(uint Index)
        {
            return _elements[(int)Index];
        }
    }

    /// <summary>
    /// One command of a command list: the command's item id, its transaction, weight and the index
    /// values the command needs. The wire carries no command number; the wrapper fills it in from
    /// the command's transaction.
    /// </summary>
    public class WrapperCommandListElementClass : WrapperCommandListElement
    {
        private readonly List<CommandIndex> _indexes;

        internal WrapperCommandListElementClass(uint commandId, uint transactionNumber, ushort weight, List<CommandIndex> indexes)
        {
            CommandId = commandId;
            TransactionNumber = transactionNumber;
            Weight = weight;
            _indexes = indexes;
        }

        public uint CommandId { get; }

        public uint CommandNumber { get; internal set; }

        public uint TransactionNumber { get; }

        public ushort Weight { get; }

        public uint CommandIndexRowCount => (uint)_indexes.Count;

        public void GetCommandIndexRow(uint Index, out uint indexItemId, out uint IndexValue)
        {
            var row = _indexes[(int)Index];
            indexItemId = row.ItemId;
            IndexValue = row.Value;
        }
    }

    /// <summary>
    /// An index variable of a command and the value it must hold for the command to apply.
    /// </summary>
    internal class CommandIndex
    {
        public uint ItemId { get; }
        public uint Value { get; }

        public CommandIndex(uint itemId, uint value)
        {
            ItemId = itemId;
            Value = value;
        }
    }
}
