using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// A HART command transaction: its operation, command number and the request and reply data
    /// items in frame order. Name and item id are the command's, set by the wrapper that asked.
    /// </summary>
    public class WrapperHartCommandTransactionClass : WrapperHartCommandTransaction
    {
        private readonly List<WrapperReference> _request;
        private readonly List<WrapperReference> _reply;

        internal WrapperHartCommandTransactionClass(WrapperCommandOperation operation, uint commandNumber,
            List<WrapperReference> request, List<WrapperReference> reply)
        {
            Operation = operation;
            CommandNumber = commandNumber;
            _request = request;
            _reply = reply;
        }

        public string Name { get; internal set; }

        public WrapperCommandOperation Operation { get; }

        public uint CommandItemId { get; internal set; }

        public uint CommandNumber { get; }

        public uint RequestItemCount => (uint)_request.Count;

        public WrapperReference GetRequestDataItemReference(uint Index) => _request[(int)Index];

        public uint ReplyItemCount => (uint)_reply.Count;

        public WrapperReference GetReplyDataItemReference(uint Index) => _reply[(int)Index];
    }

    /// <summary>
    /// A GPE command transaction: like a HART one, but identified by its header text instead of a
    /// command number.
    /// </summary>
    public class WrapperGpeCommandTransaction : IGpeCommandTransaction
    {
        private readonly List<WrapperReference> _request;
        private readonly List<WrapperReference> _reply;

        internal WrapperGpeCommandTransaction(WrapperCommandOperation operation, string header,
            List<WrapperReference> request, List<WrapperReference> reply)
        {
            Operation = operation;
            Header = header;
            _request = request;
            _reply = reply;
        }

        public string Name { get; internal set; }

        public string Header { get; }

        public WrapperCommandOperation Operation { get; }

        public uint CommandItemId { get; internal set; }

        public uint RequestItemCount => (uint)_request.Count;

        public WrapperReference GetRequestDataItemReference(uint Index) => _request[(int)Index];

        public uint ReplyItemCount => (uint)_reply.Count;

        public WrapperReference GetReplyDataItemReference(uint Index) => _reply[(int)Index];
    }
}
