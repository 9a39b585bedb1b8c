/*
 * Turns a time format from a parameter's format attribute into a .NET date/time format string for
 * a time parameter's input mask. GetMaskFormat reads the attribute's data, ConvertFormat screens
 * out null or empty text, and ConvertToTimeFormat rewrites each recognised percent-prefixed
 * specifier in turn. Each path that has nothing to convert falls back to "G", the .NET general
 * date/time pattern.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Extends the common time parameter view model only by overriding its format-conversion hooks;
    /// all other state and behaviour come from the base.
    /// </summary>
    public class TimeParameterViewModel : Common.ViewModels.TimeParameterViewModel
    {
        /// <summary>
        /// Passes every dependency to the base unchanged and keeps no extra state.
        /// </summary>
        public TimeParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters,
            ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base( attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {

        }

        protected override string GetMaskFormat(IAttributeViewModel formatAttribute)
        {
            string format = "G";

            // The attribute and its Data must both be present; otherwise "G" is returned without
            // calling ConvertFormat.
            if (formatAttribute != null && formatAttribute.Data != null)
            {
                format = ConvertFormat(formatAttribute.Data.ToString());
            }

            return format;
        }
        
        protected override string ConvertFormat(string timeFormat)
        {
            string format = "G";
            // Null or empty text short-circuits to "G", so ConvertToTimeFormat never receives a
            // null string.
            if (!String.IsNullOrEmpty(timeFormat))
            {
                format = ConvertToTimeFormat(timeFormat);
            }

            return format;
        }

        protected override string ConvertToTimeFormat(string format)
        {
            const char prefixChar = '%';

            var newFormat = format;

            // The screen is by letter only, not by the '%' prefix: "abc" passes and comes back
            // unchanged, while "12:00" has no listed letter and returns "G".
            char[] dateTimeIdentifiers = new char[] { 'H', 'I', 'M', 'p', 'R', 'S', 'T', 'a', 'A', 'b', 'B', 'c', 'd', 'D', 'e', 'F', 'g', 'G', 'h', 'm', 'x', 'y', 'Y' };
            if (newFormat.IndexOfAny(dateTimeIdentifiers) == -1)
            {
                newFormat = "G";
                return newFormat;
            }

            // The segment count only sets how many passes run; every pass applies all replacements
            // to the whole string. For "%H:%M:%S" there are three segments, and the first pass
            // already yields "HH:mm:ss", since the output has no '%' left for later passes to
            // match.
            var supportedDateTimeFormats = newFormat.Split(':');
            for (int i = 0; i < supportedDateTimeFormats.Length; i++)
            {
                // Replacements run in this fixed order, each swapping an exact two-character '%'
                // pair; unlisted specifiers such as "%Z" stay as typed.
                if (newFormat.Contains(prefixChar + "H"))
                {
                    newFormat = newFormat.Replace("%H", "HH");
                }
                if (newFormat.Contains(prefixChar.ToString() + "I"))
                {
                    // Example: "%I:%M %p" becomes "h:mm tt", a 12-hour clock with an AM/PM
                    // designator.
                    newFormat = newFormat.Replace("%I", "h");
                }
                if (newFormat.Contains(prefixChar + "T"))
                {
                    // Composite specifiers expand to several .NET tokens at once: "%T" gives
                    // "HH:mm:ss" and "%R" gives "HH:mm".
                    newFormat = newFormat.Replace("%T", "HH:mm:ss");
                }
                if (newFormat.Contains(prefixChar.ToString() + "M"))
                {
                    newFormat = newFormat.Replace("%M", "mm");
                }
                if (newFormat.Contains(prefixChar.ToString() + "R"))
                {
                    newFormat = newFormat.Replace("%R", "HH:mm");
                }
                if (newFormat.Contains(prefixChar.ToString() + "S"))
                {
                    newFormat = newFormat.Replace("%S", "ss");
                }
                if (newFormat.Contains(prefixChar.ToString() + "p"))
                {
                    newFormat = newFormat.Replace("%p", "tt");
                }
                if (newFormat.Contains(prefixChar + "a"))
                {
                    newFormat = newFormat.Replace("%a", "ddd");
                }
                if (newFormat.Contains(prefixChar + "A"))
                {
                    newFormat = newFormat.Replace("%A", "dddd");
                }
                if (newFormat.Contains(prefixChar + "b"))
                {
                    newFormat = newFormat.Replace("%b", "MMM");
                }
                if (newFormat.Contains(prefixChar + "B"))
                {
                    newFormat = newFormat.Replace("%B", "MMMM");
                }
                if (newFormat.Contains(prefixChar + "c"))
                {
                    // Alone, "F" and "d" are .NET standard patterns (full date/time, short date);
                    // inside a longer format .NET reads them as custom tokens.
                    newFormat = newFormat.Replace("%c", "F");
                }
                if (newFormat.Contains(prefixChar + "d"))
                {
                    newFormat = newFormat.Replace("%d", "dd");
                }
                if (newFormat.Contains(prefixChar + "D"))
                {
                    newFormat = newFormat.Replace("%D", "MM/dd/yy");
                }
                if (newFormat.Contains(prefixChar + "e"))
                {
                    // "%e" maps to the same zero-padded "dd" as "%d".
                    newFormat = newFormat.Replace("%e", "dd");
                }
                if (newFormat.Contains(prefixChar + "F"))
                {
                    newFormat = newFormat.Replace("%F", "yyyy-MM-dd");
                }
                if (newFormat.Contains(prefixChar + "g"))
                {
                    newFormat = newFormat.Replace("%g", "yy");
                }
                if (newFormat.Contains(prefixChar + "G"))
                {
                    newFormat = newFormat.Replace("%G", "yyyy");
                }
                if (newFormat.Contains(prefixChar + "h"))
                {
                    newFormat = newFormat.Replace("%h", "MMM");
                }
                if (newFormat.Contains(prefixChar + "m"))
                {
                    newFormat = newFormat.Replace("%m", "MM");
                }
                if (newFormat.Contains(prefixChar + "x"))
                {
                    newFormat = newFormat.Replace("%x", "d");
                }
                if (newFormat.Contains(prefixChar + "y"))
                {
                    newFormat = newFormat.Replace("%y", "yy");
                }
                if (newFormat.Contains(prefixChar + "Y"))
                {
                    newFormat = newFormat.Replace("%Y", "yyyy");
                }
            }
            // The rewritten text is returned even when no '%' pair matched.
            return newFormat;
        }
    }
}
