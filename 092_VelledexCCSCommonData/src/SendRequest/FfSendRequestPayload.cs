/*
 * Describes a send request that applies one request operation to one identified item, with a flag
 * for single-object handling, and renders it as readable text.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.Data.SendRequest
{
    public class FfSendRequestPayload : SendRequestPayload
    {
        public IdedItemReferenceIdentifier ReferenceIdentifier { get; set; }
        public RequestOperation RequestOperation { get; set; }
        public bool SingleObject { get; set; }
        public FfSendRequestPayload() { }

        public FfSendRequestPayload(IdedItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation, bool bSingleObject)
        {
            ReferenceIdentifier = referenceIdentifier;
            RequestOperation = requestOperation;
            SingleObject = bSingleObject;
        }

        /// <summary>
        /// Needs ReferenceIdentifier to be set, because its own ToFullString is called here;
        /// SingleObject does not appear in the text.
        /// </summary>
        public override string ToFullString() =>
            $"Operation [{RequestOperation}] on [{ReferenceIdentifier.ToFullString()}]";
    }
}
