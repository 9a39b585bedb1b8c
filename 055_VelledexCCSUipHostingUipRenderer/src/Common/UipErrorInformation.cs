/*
 * Holds the details of one error for a UIP instance: the system, the instance, the error code and
 * a description text. The description is looked up once, in the constructor, from the message
 * service, and is kept from then on. Format then writes these values out as an indented block of
 * lines for logging.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using System;
using System.Text;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    public class UipErrorInformation : IUipErrorInformation, Velledex.CCS.Common.Logging.Interfaces.IFormattable
    {
        public SystemId SystemId { get; private set; }
        public IUipInstanceId UipInstanceId { get; private set; }
        public UipErrorCodes ErrorCode { get; private set; }
        public string ErrorDescription { get; private set; }

        /// <summary>
        /// Every reference argument is checked before any field is set, so a failed call never
        /// yields a half-built object. The message service is used only here and is not stored.
        /// </summary>
        public UipErrorInformation(SystemId systemId, IUipInstanceId uipInstanceId, UipErrorCodes uipErrorCode, IUipErrorCodeMessageService uipErrorCodeMessageService)
        {
            if (systemId == null) { throw new ArgumentNullException("systemId"); }
            if (uipInstanceId == null) { throw new ArgumentNullException("uipInstanceId"); }
            if (uipErrorCodeMessageService == null) { throw new ArgumentNullException("uipErrorCodeMessageService"); }
            SystemId = systemId;
            UipInstanceId = uipInstanceId;
            ErrorCode = uipErrorCode;
            // The text is fixed at construction, so later changes to the service's messages do not
            // reach this object.
            ErrorDescription = uipErrorCodeMessageService.GetErrorMessage(uipErrorCode);
        }

        /// <summary>
        /// The header sits at the given indentation level and each field one level deeper; for
        /// example, a count of 2 gives a level-2 header and level-3 field lines.
        /// </summary>
        public string Format(uint indentationCount, IFormatter formatter)
        {
            var indentation = formatter.GetIndentation(indentationCount);
            var sb = new StringBuilder();
            sb.Append(string.Format("{0}UipErrorInformation", indentation));
            var indentChildren = formatter.GetIndentation(indentationCount + 1);
            // The header is appended without a line break, so this empty AppendLine ends the
            // header line before the field lines.
            sb.AppendLine("");
            sb.AppendLine(string.Format("{0}SystemId: {1}", indentChildren, SystemId.ToString()));
            sb.AppendLine(string.Format("{0}UipInstanceId: [UipId: {1}, InstanceId: {2}]", indentChildren, UipInstanceId.UipId.ToString(), UipInstanceId.InstanceId.ToString()));
            sb.AppendLine(string.Format("{0}ErrorCode: {1}", indentChildren, ErrorCode.ToString()));
            sb.AppendLine(string.Format("{0}ErrorDescription: {1}", indentChildren, ErrorDescription));
            return sb.ToString();
        }
    }
}
