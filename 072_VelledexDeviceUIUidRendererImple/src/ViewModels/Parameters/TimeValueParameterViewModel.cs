/*
 * Turns a device parameter's edit and display format attributes into .NET date/time format
 * strings, and decides whether the value is shown as a time, a floating-point number or an
 * unsigned integer. CheckTimeValueType classifies the edit format first. Time parameters then get
 * their masks through GetMaskFormat, which calls ConvertFormat and then ConvertToTimeFormat; the
 * other types go to the base GetMaskFormatArithmetic. ConvertFormat stores the set of recognised
 * format letters in charAvialable, which ConvertToTimeFormat reads, so the two must run in that
 * order. The same classification runs in the constructor and again on a background task after the
 * value is fetched, which then marks the parameter as applying an edit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class TimeValueParameterViewModel : TimeParameterViewModel
    {
        /// <summary>
        /// Digits after the decimal point for Double-typed parameters, set by CheckTimeValueType
        /// from GetDoublePrecision.
        /// </summary>
        private System.Int32 timeDoublePrecision;

        private string timeRangeFormat = string.Empty;

        /// <summary>
        /// Letters that mark a format as a time format for the current Size. ConvertFormat sets it
        /// for sizes 4 and 8 and leaves it unchanged for any other size, and ConvertToTimeFormat
        /// reads it. While it is empty no format matches, so ConvertToTimeFormat falls back to its
        /// default.
        /// </summary>
        private string charAvialable = string.Empty;

        /// <summary>
        /// Fixed lower bound exposed through TimeMinValue; it is private and only read in this
        /// class.
        /// </summary>
        DateTime timeMinValue = new DateTime(1984, 01, 01, 0, 0, 0);

        public DateTime TimeMinValue
        {
            get { return timeMinValue; }
        }

        #region Constructors

        public TimeValueParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // Classification must come first, because GetMaskFormat reads TimeValueType to choose
            // its token rewrite.
            TimeValueType = CheckTimeValueType();
            if (TimeValueType == TimeValueType.Time)
            {
                DisplayMaskFormat = GetMaskFormat(DisplayFormat);
                EditMaskFormat = GetMaskFormat(EditFormat);
            }
            else
            {
                DisplayMaskFormat = GetMaskFormatArithmetic(DisplayFormat);
                EditMaskFormat = GetMaskFormatArithmetic(EditFormat);
            }
        }

        /// <summary>
        /// Gets or Sets the Precise 
        /// </summary>

        public int TimeDoublePrecision
        {
            get { return timeDoublePrecision; }
            set { timeDoublePrecision = value; }
        }

        /// <summary>
        /// Post value set opertation on the parameter view model.
        /// </summary>
        protected override Task PostGetValueAsync()
        {
            // Repeats the constructor's classification and mask setup once the value has been
            // fetched, on a thread-pool task whose completion the returned task reports.
            return Task.Run(() => CheckTimeValueTypes());
        }
        
        #endregion

        /// <summary>
        /// Returns the masked format for timer parameter
        /// </summary>
        /// <param name="formatAttribute"></param>
        protected override string GetMaskFormat(IAttributeViewModel formatAttribute)
        {
            // An empty string is returned when the attribute or its data is missing.
            string mask = string.Empty;

            if (formatAttribute != null && formatAttribute.Data != null)
            {
                string format = formatAttribute.Data.ToString();
                mask = ConvertFormat(format);

                // For the edit mask, a lone two-letter token becomes its one-letter form with a %
                // prefix, because .NET reads a single letter without % as a standard format; e.g.
                // "mm" becomes "%m". Matching is against the whole mask, so a mask such as "HH:mm"
                // is left alone.
                if (TimeValueType == TimeValueType.Time && formatAttribute.Name == EditFormat.Name)
                {
                    switch (mask)
                    {
                        case "hh":
                            mask = "%h";
                            break;
                        case "HH":
                            mask = "%H";
                            break;
                        case "mm":
                            mask = "%m";
                            break;
                        case "MM":
                            mask = "%M";
                            break;
                        case "ss":
                            mask = "%s";
                            break;
                        case "SS":
                            mask = "%S";
                            break;
                    }
                }

                else if (TimeValueType == TimeValueType.Time && formatAttribute.Name == DisplayFormat.Name)
                {
                    switch (mask)
                    {
                        case "%h":
                            mask = "hh";
                            break;
                        case "%H":
                            mask = "HH";
                            break;
                        case "%m":
                            mask = "mm";
                            break;
                        case "%M":
                            mask = "MM";
                            break;
                        case "%s":
                            mask = "ss";
                            break;
                        case "%S":
                            mask = "SS";
                            break;
                    }
                }
            }

            return mask;
        }

        /// <summary>
        /// Converts method to return format pattern
        /// </summary>
        /// <param name="timeFormat"></param>
        protected override string ConvertFormat(string timeFormat)
        {
            const String realTimeTextAndDate = "MM/dd/yyyy HH:mm:ss";
            const String realTimeTextOnly = "HH:mm:ss";

            string convertedFormat = string.Empty;

            // Size picks the default pattern and the letter set: 4 means time only and 8 means
            // date and time. Any other size leaves convertedFormat empty and charAvialable as it
            // was.
            if (Size != null && Size.Data != null)
            {
                var type = System.Convert.ToInt64(Size.Data);

                switch (type)
                {
                    // format = TIME_ONLY 
                    case 4:
                        convertedFormat = realTimeTextOnly;
                        this.charAvialable = "HIMpRST";
                        break;
                    // format = DATE_AND_TIME
                    case 8:
                        convertedFormat = realTimeTextAndDate;
                        this.charAvialable = "HIMpRSTaAbBcdDeFgGhmxyY";
                        break;
                }
            }

            // With no format text the size default is returned, e.g. size 8 gives "MM/dd/yyyy
            // HH:mm:ss". Otherwise the default is discarded and the text is translated.
            if (string.IsNullOrEmpty(timeFormat))
            { return convertedFormat; }

            convertedFormat = ConvertToTimeFormat(timeFormat);
            return convertedFormat;
        }

        /// <summary>
        /// Convert time value to time format string MM:DD:YYYY HH:MI:SS
        /// Convert case sensitive.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        protected override string ConvertToTimeFormat(string format)
        {
            var timeFormat = format;
            var timeFormattedFormat = timeFormat.Split(':');
            // charAvialable must already have been set by ConvertFormat for the current Size.
            char[] charAvialable = this.charAvialable.ToCharArray();

            // The test is on raw letters, not on %-tokens. If none of the size's letters appears,
            // the text is replaced by a fixed default: "HH:mm:ss", or for size 8 the standard
            // general pattern "G". For example, size 4 with "%d" contains no H, I, M, p, R, S or T
            // and so gives "HH:mm:ss".
            if (format.IndexOfAny(charAvialable) == -1)
            {
                timeFormat = "HH:mm:ss";
                if (Size != null && Size.Data != null && System.Convert.ToInt64(Size.Data) == 8)
                {
                    timeFormat = "G";
                }
                return timeFormat;
            }

            // Replaces printf-style %-tokens with .NET custom format tokens. The loop runs once
            // per ':'-separated piece, but each pass replaces every occurrence, so later passes
            // find nothing left to change. Replace is case-sensitive, so %M (minutes) and %m
            // (month) map to different tokens. Example for size 4: "%H:%M:%S" becomes "HH:mm:ss",
            // and "%I:%M %p" becomes "hh:mm tt".
            for (int i = 0; i < timeFormattedFormat.Length; i++)
            {
                if (timeFormat.Contains("%H"))
                {
                    timeFormat = timeFormat.Replace("%H", "HH");
                }

                if (timeFormat.Contains("%I"))
                {
                    timeFormat = timeFormat.Replace("%I", "hh");
                }

                if (timeFormat.Contains("%T"))
                {
                    timeFormat = timeFormat.Replace("%T", "HH:mm:ss");
                }

                if (timeFormat.Contains("%M"))
                {
                    timeFormat = timeFormat.Replace("%M", "mm");
                }

                if (timeFormat.Contains("%R"))
                {
                    timeFormat = timeFormat.Replace("%R", "HH:mm");
                }

                if (timeFormat.Contains("%S"))
                {
                    timeFormat = timeFormat.Replace("%S", "ss");
                }

                if (timeFormat.Contains("%p"))
                {
                    timeFormat = timeFormat.Replace("%p", "tt");
                }

                // Date tokens are translated only for size 8; for size 4 they stay in the text as
                // written. Example: "%m/%d/%Y" becomes "MM/dd/yyyy".
                if (Size != null && Size.Data != null && System.Convert.ToInt64(Size.Data) == 8)
                {
                    if (timeFormat.Contains("%a"))
                    {
                        timeFormat = timeFormat.Replace("%a", "ddd");
                    }
                    if (timeFormat.Contains("%A"))
                    {
                        timeFormat = timeFormat.Replace("%A", "dddd");
                    }
                    if (timeFormat.Contains("%b"))
                    {
                        timeFormat = timeFormat.Replace("%b", "MMM");
                    }
                    if (timeFormat.Contains("%B"))
                    {
                        timeFormat = timeFormat.Replace("%B", "MMMM");
                    }

                    // %c and %x map to the .NET standard patterns F (full date and long time) and
                    // d (short date), which .NET treats as standard patterns only when they make
                    // up the whole format string.
                    if (timeFormat.Contains("%c"))
                    {
                        timeFormat = timeFormat.Replace("%c", "F");
                    }
                    if (timeFormat.Contains("%d"))
                    {
                        timeFormat = timeFormat.Replace("%d", "dd");
                    }

                    if (timeFormat.Contains("%D"))
                    {
                        timeFormat = timeFormat.Replace("%D", "MM/dd/yy");
                    }
                    if (timeFormat.Contains("%e"))
                    {
                        // .NET has no space padding, so the day of the month takes a leading zero.
                        timeFormat = timeFormat.Replace("%e", "dd");
                    }

                    if (timeFormat.Contains("%F"))
                    {
                        timeFormat = timeFormat.Replace("%F", "yyyy-MM-dd");
                    }
                    if (timeFormat.Contains("%g"))
                    {
                        timeFormat = timeFormat.Replace("%g", "yy");
                    }

                    if (timeFormat.Contains("%G"))
                    {
                        timeFormat = timeFormat.Replace("%G", "yyyy");
                    }
                    if (timeFormat.Contains("%h"))
                    {
                        timeFormat = timeFormat.Replace("%h", "MMM");
                    }
                    if (timeFormat.Contains("%m"))
                    {
                        timeFormat = timeFormat.Replace("%m", "MM");
                    }

                    if (timeFormat.Contains("%x"))
                    {
                        timeFormat = timeFormat.Replace("%x", "d");
                    }
                    if (timeFormat.Contains("%y"))
                    {
                        timeFormat = timeFormat.Replace("%y", "yy");
                    }

                    if (timeFormat.Contains("%Y"))
                    {
                        timeFormat = timeFormat.Replace("%Y", "yyyy");
                    }
                }
            }

            if (timeFormattedFormat.Length == 0)
            {
                return format;
            }

            format = timeFormat;
            return format;
        }

        /// <summary>
        /// To calculate the Precise
        /// </summary>

        int GetDoublePrecision()
        {
            // 8 is returned when DisplayFormat is missing, has no '.', has no format letter after
            // the dot, or the digits fail to parse.
            int value = 8;
            try
            {
                if (DisplayFormat != null && DisplayFormat.Data != null)
                {
                    // Reads the digits between the first '.' and the first format letter after it.
                    // For example, "10.3f" splits to "3f", 'f' is at index 1, and "3" gives
                    // precision 3. A letter directly after the dot leaves an empty string, whose
                    // parse throws and is logged below.
                    var timeData = DisplayFormat.Data.ToString().Split('.');
                    if (timeData.Length > 1)
                    {
                        var format = timeData[1];
                        var timeQualifierfield = format.IndexOfAny("HIMpRSTaAbBcdDeEFgGhmxyYFf".ToCharArray());

                        if (timeQualifierfield >= 0)
                        {
                            value = System.Convert.ToInt16(format.Remove(timeQualifierfield));
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // The error goes to the service locator's logger rather than the logger passed to
                // the constructor, and value keeps its default of 8.
                LogEntry logEntry = new LogEntry("TimeValueWithWidthFormatConverter: GetDoublePrecision", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception",  exe);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }
            return value;
        }

        /// <summary>
        /// To check valueType
        /// </summary>
        protected override TimeValueType CheckTimeValueType()
        {
            TimeValueType currentValueType;
            string timeFormat;
            char[] timeSeperatorchars;
            int timeSeperatorchar;

            // Without an EditFormat the text "U" is classified instead, which matches neither
            // letter set and so yields UInt.
            currentValueType = TimeValueType.UInt;
            timeFormat = "U";

            if (EditFormat != null && EditFormat.Data != null)
            {
                timeFormat = EditFormat.Data.ToString();
            }

            string timeTokenSeperator = "EeFfGg";
            string timeQulifier = "HhIiMmPpRrSsTtaAbBcdDeFgGhmxyY";
            timeSeperatorchars = timeTokenSeperator.ToCharArray();

            // timeQulifierField holds the index of the first E, e, F, f, G or g, and
            // timeSeperatorchar holds the index of the first time or date letter.
            int timeQulifierField = timeFormat.IndexOfAny(timeSeperatorchars);

            char[] timeQualifiers = timeQulifier.ToCharArray();

            timeSeperatorchar = timeFormat.IndexOfAny(timeQualifiers);

            // A float-style letter with no '%' anywhere makes the value Double, e.g. "10.3f", and
            // sets TimeDoublePrecision from DisplayFormat. If the text has a '%' or none of those
            // letters, any time letter makes it Time, e.g. "%H:%M"; otherwise it stays UInt.
            if (timeQulifierField >= 0 && !timeFormat.Contains("%"))
            {
                currentValueType = TimeValueType.Double;
                TimeDoublePrecision = GetDoublePrecision();
            }
            else if (timeSeperatorchar >= 0)
            {
                currentValueType = TimeValueType.Time;
            }

            return currentValueType;
        }
        /// <summary>
        /// To check ValueType
        /// </summary>
        private void CheckTimeValueTypes()
        {
            TimeValueType = CheckTimeValueType();
            if (TimeValueType == TimeValueType.Time)
            {
                DisplayMaskFormat = GetMaskFormat(DisplayFormat);
                EditMaskFormat = GetMaskFormat(EditFormat);
            }
            else
            {
                DisplayMaskFormat = GetMaskFormatArithmetic(DisplayFormat);
                EditMaskFormat = GetMaskFormatArithmetic(EditFormat);
            }
            // The status changes only after both masks have been rebuilt.
            ParameterStatus.SetState(ParameterStateEnum.ApplyingEdit);
        }
    }
}
