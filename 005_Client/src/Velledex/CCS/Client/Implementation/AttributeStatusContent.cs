using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status.Serializer;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// UID used to access attributes and capture the attribute's status information from the read or write call.
    /// </summary>
    public class AttributeStatusContent : FailedUidContent
    {
        /// <summary>
        /// Create a new UidAttr. Convert the statusT to a status and capture along with the model context.
        /// </summary>
        /// <param name="attributeStatus">AttributeStatus element from the model element browse</param>
        /// <param name="statusSerializer">Instance of StatusSerializer</param>
        /// <param name="modelContext">Current model context</param>
        public AttributeStatusContent(AttributeStatusT attributeStatus, IStatusSerializer statusSerializer, IModelContext modelContext) :
            base(attributeStatus, statusSerializer, modelContext)
        {
        }
    }
}
