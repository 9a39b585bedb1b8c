/*
 * Writes any enum value to a StatusData element as its assembly-qualified type under ErrorType and
 * its ToString text under ErrorValue. It parses the value back with Enum.Parse, after checking
 * that the stored type resolves and is an enum.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public class EnumStatusDataSerializer : IStatusDataSerializer
    {
        public bool IsSupported(Type statusDataType)
        {
            if (statusDataType == null)
            {
                throw new ArgumentNullException("statusDataType");
            }

            return statusDataType.IsEnum;
        }

        public XElement Serialize(object statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException("statusData");
            }

            var xStatusData = new XElement(Constants.StatusData);

            if (!this.IsSupported(statusData.GetType()))
            {
                throw new ArgumentException("StatusData is not type Enum.");
            }

            xStatusData.Add(new XElement(Constants.ErrorType, statusData.GetType().AssemblyQualifiedName));
            // ToString yields a member name, a comma-separated list for combined flags, or digits
            // for an undefined value, and Enum.Parse accepts each of these forms, so the value
            // round-trips.
            xStatusData.Add(new XElement(Constants.ErrorValue, statusData.ToString()));

            return xStatusData;
        }

        public object Deserialize(XElement xStatusData)
        {
            // An unresolvable type name gives null here and an ArgumentException, not a later
            // parse failure.
            var errorType = Type.GetType(xStatusData.Descendants(Constants.ErrorType).First().Value);
            if (errorType == null)
            {
                throw new ArgumentException("errorType is null");
            }

            if (!this.IsSupported(errorType))
            {
                throw new ArgumentException("StatusData type is invalid.");
            }

            var enumName = xStatusData.Descendants(Constants.ErrorValue).First().Value;
            return Enum.Parse(errorType, enumName);
        }
    }
}
