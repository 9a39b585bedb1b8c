/*
 * Writes an EddWrapperError to a StatusData element and rebuilds it from one. Serialize stores the
 * error's own assembly-qualified type under ErrorType, then nests the integer code and the enum's
 * type name and member name under ErrorValue. Deserialize checks both stored types before it
 * parses the code and the enum back. The locator picks this serializer only for the exact
 * EddWrapperError type.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public class EddWrapperErrorStatusDataSerializer : IStatusDataSerializer
    {
        /// <summary>
        /// The comparison is by exact type, so a subclass of EddWrapperError is not supported.
        /// </summary>
        public bool IsSupported(Type statusDataType)
        {
            if (statusDataType == null)
            {
                throw new ArgumentNullException("statusDataType");
            }

            return statusDataType == typeof (EddWrapperError);
        }

        public XElement Serialize(object statusData)
        {
            var xStatusData = new XElement(Constants.StatusData);

            // A non-null object of another type also yields null from this cast and is reported as
            // ArgumentNullException; a subclass passes the cast but fails the exact check below.
            var eddWrapperError = statusData as EddWrapperError;
            if (eddWrapperError == null)
            {
                throw new ArgumentNullException("statusData");
            }

            if (!this.IsSupported(statusData.GetType()))
            {
                throw new ArgumentException("StatusData is not type of EddWrapperError.");
            }

            xStatusData.Add(new XElement(Constants.ErrorType, statusData.GetType().AssemblyQualifiedName));

            var xErrorValue = new XElement(Constants.ErrorValue);
            xStatusData.Add(xErrorValue);

            xErrorValue.Add(new XElement(Constants.EddWrapperErrorCode, eddWrapperError.Code));

            var xEddWrapperErrorType = new XElement(Constants.EddWrapperErrorType);
            xEddWrapperErrorType.Add(new XElement(Constants.TypeName, eddWrapperError.ErrorType.GetType().AssemblyQualifiedName));
            xEddWrapperErrorType.Add(new XElement(Constants.TypeValue, eddWrapperError.ErrorType.ToString()));

            xErrorValue.Add(xEddWrapperErrorType);

            return xStatusData;
        }

        public object Deserialize(XElement xStatusData)
        {
            // Type.GetType returns null rather than throwing when the stored name cannot be
            // resolved; a missing element makes First throw InvalidOperationException.
            var errorType = Type.GetType(xStatusData.Descendants(Constants.ErrorType).First().Value);

            if (errorType == null)
            {
                throw new ArgumentException("errorType is null");
            }

            if (!this.IsSupported(errorType))
            {
                throw new ArgumentException("StatusData type is invalid.");
            }

            var enumType = Type.GetType(xStatusData.Descendants(Constants.ErrorValue).First().Descendants(Constants.TypeName).First().Value);

            if (enumType != typeof(EddWrapperErrorType))
            {
                throw new ArgumentException("EddWrapperErrorType type is invalid.");
            }

            // The member name is parsed back with Enum.Parse, and the code is read as text and
            // converted by Convert.ToInt32, which throws FormatException on non-numeric text.
            var enumTypeValue = xStatusData.Descendants(Constants.ErrorValue).First().Descendants(Constants.TypeValue).First().Value;

            return new EddWrapperError(
                Convert.ToInt32(xStatusData.Descendants(Constants.EddWrapperErrorCode).First().Value),
                (EddWrapperErrorType)Enum.Parse(enumType, enumTypeValue));
        }
    }
}
