using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Date-and-time parameter that turns the device's %-style format codes into .NET DateTime
    /// format strings, falling back to "G" (general date and long time).
    /// </summary>
    public class DateTimeParameterViewModel : TimeParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeParameterViewModel" /> class.
        /// </summary>
        /// <param name="attributeFactory">Attribute Factory.</param>
        /// <param name="hostActionNotificationService">Notification service for the host.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">Is marked for transfer parameter host callback.</param>
        /// <param name="uid">The Parameter.</param>
        /// <param name="shouldShowVerticalParameters">If set to <c>true</c> always show vertical parameters. Defaults to <c>false</c>.</param>
        /// <param name="logger">An Ilogger implementation for logging errors.</param>
        /// <param name="eventAggregator">IEventAggregator object.</param>
        /// <param name="isFromModifyCriticalParameterWindow">true: if from modify critical parameters window; otherwise false</param>
        public DateTimeParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeFactory,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow
        )
            : base(
                attributeFactory,
                hostActionNotificationService,
                isMarkedForTransferParameterHostCallback,
                uid,
                shouldShowVerticalParameters,
                logger,
                eventAggregator,
                isFromModifyCriticalParameterWindow)
        { }
        /// <summary>
        /// Get Mask format of the DateTime parameter.
        /// </summary>
        /// <param name="formatAttribute">format Attribute.</param>
        /// <returns>Mask string.</returns>
        protected override string GetMaskFormat(IAttributeViewModel formatAttribute)
        {
            //Raw DDMMYYHHMMSS CCSocket/EDDL
            //Class Date & Time
            //Size,Internal 12
            //Style ENUMERATED
            //Format %F %T      Date   Time
            //EDDL=DD/MM/YY,H:MM:SS column
            return formatAttribute != null && formatAttribute.Data != null ? ConvertFormat(formatAttribute.Data.ToString()) : "G";
        }

        /// <summary>
        /// Clean the Datetime format.
        /// </summary>
        /// <param name="timeFormat">Time format.</param>
        /// <returns>Datetime format.</returns>
        protected override string ConvertFormat(string timeFormat)
        {
            //Raw DDMMYYHHMMSS CCSocket/EDDL
            //Class Date & Time
            //Size,Internal 12
            //Style ENUMERATED
            //Format %F %T      Date   Time
            //EDDL=DD/MM/YY,H:MM:SS column
            return string.IsNullOrEmpty(timeFormat) ? "G" : ConvertToTimeFormat(timeFormat);
        }

        /// <summary>
        /// Convert to Datetime format.
        /// </summary>
        /// <param name="format">string format.</param>
        /// <returns>returns date time format as string.</returns>  
        protected override string ConvertToTimeFormat(string format)
        {
            // splitResult only sets how many times the replacement pass repeats; one pass already
            // replaces every occurrence, so later passes change nothing.
            string convertedDateTimeFormat = format;
            string[] splitResult = convertedDateTimeFormat.Split(':');

            // If none of these letters occur in the format, it cannot hold a supported code and
            // "G" is returned.
            char[] charArray = "HIMpRSTaAbBcdDeFgGhmxyY".ToCharArray();

            if (format.IndexOfAny(charArray) != -1)
            {
                // Loop through sections with ":" delimiter
                for (int index = 0; index < splitResult.Length; index++)
                {
                    // Order matters: codes are replaced one after another, so a code whose output
                    // contains "%" followed by a letter could be rewritten again. Example:
                    // "%d/%m/%y %H:%M" gives "dd/MM/yy HH:mm".
                    if (convertedDateTimeFormat.Contains("%H"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%H", "HH"); // 0-23 hour
                    }

                    if (convertedDateTimeFormat.Contains("%I"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%I", "h"); // 1-12 hour with no leading 0
                    }

                    if (convertedDateTimeFormat.Contains("%T"))
                    {
                        // %T must map to the full time; "HH:mm:ss" shows 13:05:09 for five past
                        // one in the afternoon.
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%T", "HH:mm:ss"); // 00:00:00 to 23:59:59
                    }

                    if (convertedDateTimeFormat.Contains("%M"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%M", "mm");
                    }

                    if (convertedDateTimeFormat.Contains("%R"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%R", "HH:mm");
                    }

                    if (convertedDateTimeFormat.Contains("%S"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%S", "ss");
                    }

                    if (convertedDateTimeFormat.Contains("%p"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%p", "tt"); // AM or PM
                    }

                    if (convertedDateTimeFormat.Contains("%a"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%a", "ddd"); // Fri
                    }

                    if (convertedDateTimeFormat.Contains("%A"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%A", "dddd");
                    }

                    if (convertedDateTimeFormat.Contains("%b"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%b", "MMM"); // Sep
                    }

                    if (convertedDateTimeFormat.Contains("%B"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%B", "MMMM");
                    }

                    if (convertedDateTimeFormat.Contains("%c"))
                    {
                        // "F" is the .NET full date with long time pattern, taken from the current
                        // culture.
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%c", "F");
                    }

                    if (convertedDateTimeFormat.Contains("%d"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%d", "dd"); // day number of month
                    }

                    if (convertedDateTimeFormat.Contains("%D"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%D", "MM/dd/yy");
                    }

                    if (convertedDateTimeFormat.Contains("%e"))
                    {
                        // %e becomes the two-digit day of the month; .NET has no space padding, so a leading zero is used.
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%e", "dd");
                    }

                    if (convertedDateTimeFormat.Contains("%F"))
                    {
                        // Example: "%F %T" becomes "yyyy-MM-dd HH:mm:ss".
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%F", "yyyy-MM-dd"); // ISO 8601
                    }

                    if (convertedDateTimeFormat.Contains("%g"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%g", "yy"); // 17
                    }

                    if (convertedDateTimeFormat.Contains("%G"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%G", "yyyy");
                    }

                    if (convertedDateTimeFormat.Contains("%h"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%h", "MMM"); // Sep
                    }

                    if (convertedDateTimeFormat.Contains("%m"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%m", "MM"); // Month number
                    }

                    if (convertedDateTimeFormat.Contains("%x"))
                    {
                        // "d" alone is the .NET short date pattern of the current culture.
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%x", "d"); // System current culture
                    }

                    if (convertedDateTimeFormat.Contains("%y"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%y", "yy"); // 17
                    }

                    if (convertedDateTimeFormat.Contains("%Y"))
                    {
                        convertedDateTimeFormat = convertedDateTimeFormat.Replace("%Y", "yyyy"); // 2017
                    }
                }

                // String.Split always returns at least one element, so this branch is always
                // taken.
                if (splitResult.Length > 0)
                {
                    format = convertedDateTimeFormat;
                }

                return format;
            }

            // Also reached for text with none of the listed letters, such as "12"; both give the
            // general pattern.
            return "G";
        }
    }
}
