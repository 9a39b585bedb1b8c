/*
 * Turns a Status tree into nested Status elements and back. Serialize writes the success flag, the
 * status type and the data's assembly-qualified type. It then writes the data itself through the
 * serializer the locator picks and recurses into inner statuses. Deserialize reads the same
 * elements, asks the locator again using the stored type name, and recurses over the child Status
 * elements.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public class StatusSerializer : IStatusSerializer
    {
        private readonly IStatusDataSerializerLocator _statusDataSerializerLocator;

        public StatusSerializer(IStatusDataSerializerLocator statusDataSerializerLocator)
        {
            // The locator is not null-checked here; it is used only when a status carries data.
            this._statusDataSerializerLocator = statusDataSerializerLocator;
        }

        public XElement Serialize(Status status)
        {
            var xStatus = new XElement(Constants.Status);

            // Child order matters: Deserialize searches all descendants in document order, so the
            // status's own elements must come before InnerStatuses, or First would pick a nested
            // status's value.
            xStatus.Add(new XElement(Constants.IsSuccessful, status.IsSuccessful));
            xStatus.Add(new XElement(Constants.StatusType, status.StatusType));

            var statusData = status.StatusData;

            if (statusData == null)
            {
                // Empty elements mark missing data; on reading, a type name that does not resolve
                // leaves the data null.
                xStatus.Add(new XElement(Constants.StatusDataType));
                xStatus.Add(new XElement(Constants.StatusData));
            }
            else
            {
                var statusDataType = statusData.GetType();

                xStatus.Add(new XElement(Constants.StatusDataType, statusDataType.AssemblyQualifiedName));

                var xStatusData = this._statusDataSerializerLocator.GetStatusDataSerializer(statusDataType).Serialize(statusData);
                xStatus.Add(xStatusData);
            }
            
            var xInnerStatuses = new XElement(Constants.InnerStatuses);

            if (status.InnerStatuses.Any())
            {
                foreach (var innerStatus in status.InnerStatuses)
                {
                    xInnerStatuses.Add(this.Serialize(innerStatus));
                }
            }

            xStatus.Add(xInnerStatuses);

            return xStatus;
        }

        public Status Deserialize(XElement xStatus)
        {
            var isSuccessful = Convert.ToBoolean(xStatus.Descendants(Constants.IsSuccessful).First().Value);
            var statusType = (StatusType)Enum.Parse(typeof(StatusType), xStatus.Descendants(Constants.StatusType).First().Value);

            var statusDataType = Type.GetType(xStatus.Descendants(Constants.StatusDataType).First().Value);
            object statusData = null;
            if (statusDataType != null)
            {
                var serializer = this._statusDataSerializerLocator.GetStatusDataSerializer(statusDataType);
                var xStatusData = xStatus.Descendants(Constants.StatusData).First();
                statusData = serializer.Deserialize(xStatusData);
            }

            var innerStatuses = new System.Collections.Generic.List<Status>();

            // Elements looks only at direct children named after the Status class, which matches
            // Constants.Status; deeper levels come from the recursive call.
            foreach (var xInnerStatus in xStatus.Descendants(Constants.InnerStatuses).First().Elements(typeof(Status).Name))
            {
                innerStatuses.Add(this.Deserialize(xInnerStatus));
            }

            return new Status(statusData, statusType, innerStatuses, isSuccessful);
        }
    }
}
