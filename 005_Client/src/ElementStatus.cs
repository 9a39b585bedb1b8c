using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Implementation;

using Velledex.CCS.Common.Status.Serializer;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

    /// <summary>
    /// Exposes information about the status of an element node
    /// </summary>
    public class ElementStatus : FailedUidContent
    {
        /// <summary>
        /// constructor that uses the base status of an element
        /// </summary>
        public ElementStatus(ElementStatusT status, IStatusSerializer serializer, IModelContext modelContext) : base(status, serializer, modelContext) { }
    }
