/*
 * Converts C-style display formats such as "6.2f", "4d" or "%H:%M:%S" into .NET format strings
 * such as "F2", "D4" or "H:mm:ss", overwriting DisplayFormat in place. Each constructor stores its
 * inputs and then runs the translation once, so DisplayFormat already holds the translated form
 * when construction ends. translateFormatviaType picks a DefaultFormat for Float and Double before
 * translateFormatNumeric runs, because the numeric path falls back to it. The numeric path also
 * records the digit counts it reads in NAfterDecimal and NBeforeDecimal.
 */
using Velledex.CCS.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public partial class DisplayFormatHelper
    {
        /// <summary>
        /// Holds the caller's format only until a translate method runs, which replaces it with the
        /// translated string.
        /// </summary>
        private string displayformat;

        public string DisplayFormat
        {
            get { return displayformat; }
            set { displayformat = value; }
        }


        private object objectValue;

        public object ObjectValue
        {
            get { return objectValue; }
            set { objectValue = value; }
        }

        private VariableTypeEnum typeValue;

        public VariableTypeEnum TypeValue
        {
            get { return typeValue; }
            set { typeValue = value; }
        }

        /// <summary>
        /// Both values are assigned before translating because translateFormatviaType reads
        /// TypeValue and the translate steps read DisplayFormat.
        /// </summary>
        public DisplayFormatHelper(string strFormat, VariableTypeEnum type)
        {
            TypeValue = type;
            DisplayFormat = strFormat;
            this.translateFormatviaType();
        }

        /// <summary>
        /// TypeValue is not passed here, so translateFormatviaObjectValue derives it from the
        /// runtime type of objValue.
        /// </summary>
        public DisplayFormatHelper(string strFormat, object objValue)
        {
            ObjectValue = objValue;
            DisplayFormat = strFormat;
            this.translateFormatviaObjectValue();
        }

        /// <summary>
        /// Set only when a parse succeeds, so it keeps its previous value (0 on a new instance)
        /// when the format has no numeric part.
        /// </summary>
        private int nAfterDecimal;

        public int NAfterDecimal
        {
            get { return nAfterDecimal; }
            set { nAfterDecimal = value; }
        }

        private int nBeforeDecimal;

        public int NBeforeDecimal
        {
            get { return nBeforeDecimal; }
            set { nBeforeDecimal = value; }
        }

        public void translateFormatNumeric()
        {
            // If no type letter is found, the token stays a space, which the cut steps below never
            // match.
            char cToken = ' ';
            string strFormatWithoutSeperators = string.Empty;
            string[] splittedarray;
            // Later checks overwrite earlier ones, so when several letters appear the last
            // matching check wins, in the order f, e, g, d, g, n.
            if (DisplayFormat.Contains("f") || DisplayFormat.Contains("F"))
                cToken = 'f';
            if (DisplayFormat.Contains("e") || DisplayFormat.Contains("E"))
                cToken = 'e';
            if (DisplayFormat.Contains("g") || DisplayFormat.Contains("G"))
                cToken = 'g';
            if (DisplayFormat.Contains("d") || DisplayFormat.Contains("D"))
                cToken = 'd';
            if (DisplayFormat.Contains("g") || DisplayFormat.Contains("G"))
                cToken = 'g';
            if (DisplayFormat.Contains("n") || DisplayFormat.Contains("N"))
                cToken = 'n';
            // Only these lowercase letters trigger the fallback, and they end the method before
            // any digits are read.
            if (DisplayFormat.Contains("l") || DisplayFormat.Contains("o") || DisplayFormat.Contains("u") || DisplayFormat.Contains("x"))
            {
                DisplayFormat = DefaultFormat;
                return;
            }

            //Cut the format at its type letter..ex , 6.2f , 4d
            if (DisplayFormat.Contains(cToken))
                DisplayFormat = DisplayFormat.Remove(DisplayFormat.IndexOf(cToken));
            // Handles an uppercase letter, as in "6.2F", since the previous cut only looks for the
            // lowercase token.
            if (DisplayFormat.Contains(char.ToUpper(cToken)))
                DisplayFormat = DisplayFormat.Remove(DisplayFormat.IndexOf(char.ToUpper(cToken)));//To handle the upper case type letters

            if (DisplayFormat != "")
            {
                // For "6.2f" the cut leaves "6.2", which splits into "6" and "2".
                splittedarray = DisplayFormat.Split(new char[] { '.' });
                if (splittedarray.Count() > 0)
                {
                    // The last part after the dot becomes the precision, so "6.2f" gives "F2" and
                    // "4d" gives "D4".
                    strFormatWithoutSeperators = char.ToUpper(cToken).ToString() + splittedarray[splittedarray.Count() - 1];
                    // A non-numeric part such as "6." or "%6.2" leaves the previous value in place.
                    int parsed;
                    if (int.TryParse(splittedarray[splittedarray.Count() - 1], out parsed))
                        NAfterDecimal = parsed;

                    // A single part such as "4" sets only NAfterDecimal; NBeforeDecimal needs a
                    // dot.
                    if (splittedarray.Count() > 1) //DD.dd format
                    {
                        if (int.TryParse(splittedarray[splittedarray.Count() - 2], out parsed))
                            nBeforeDecimal = parsed;
                    }
                }
            }
            else
            {
                strFormatWithoutSeperators = char.ToUpper(cToken).ToString();
            }
            //This is when only the type letter is left, so the default format is used
            if (strFormatWithoutSeperators.Length == 1)
            {
                strFormatWithoutSeperators = DefaultFormat;
            }
            this.DisplayFormat = strFormatWithoutSeperators;
        }

        private string defaultFormat;

        public string DefaultFormat
        {
            get { return defaultFormat; }
            set { defaultFormat = value; }
        }


        public void translateFormatTime()
        {
            // Each replacement output contains no '%', so later steps only match the tokens left
            // in the original text; "%H:%M:%S" becomes "H:mm:ss".
            string strTime = DisplayFormat;
            if (strTime.Contains("%H"))
                strTime = strTime.Replace("%H", "H");
            if (strTime.Contains("%I"))
                strTime = strTime.Replace("%I", "hh");
            if (strTime.Contains("%T"))
            {
                strTime = strTime.Replace("%T", "HH:mm:ss");
            }
            if (strTime.Contains("%t"))
                strTime = strTime.Replace("%t", "hh:mm");
            // Month ("%m" to "MM") and minutes ("%M" to "mm") differ only by case, since Replace
            // is case-sensitive.
            if (strTime.Contains("%m"))
            {
                strTime = strTime.Replace("%m", "MM");
            }
            if (strTime.Contains("%M"))
            {
                strTime = strTime.Replace("%M", "mm");
            }
            if (strTime.Contains("%p"))
                strTime = strTime.Replace("%p", "t");
            if (strTime.Contains("%R"))
                strTime = strTime.Replace("%R", "HH");
            if (strTime.Contains("%r"))
                strTime = strTime.Replace("%r", "hh");
            if (strTime.Contains("%s"))
                strTime = strTime.Replace("%s", "s");
            if (strTime.Contains("%S"))
                strTime = strTime.Replace("%S", "ss");
            DisplayFormat = strTime;

        }

        /// <summary>
        /// Only Float, Double and TimeValue are translated; any other type leaves DisplayFormat
        /// exactly as given.
        /// </summary>
        /// <summary>
        /// Takes the variable type from the type of <see cref="ObjectValue"/> (float, double or a
        /// time) and translates the format as for that type.
        /// </summary>
        public void translateFormatviaObjectValue()
        {
            // Types other than float, double, DateTime and TimeSpan leave TypeValue unchanged.
            switch (ObjectValue)
            {
                case float _:
                    TypeValue = VariableTypeEnum.Float;
                    break;
                case double _:
                    TypeValue = VariableTypeEnum.Double;
                    break;
                case DateTime _:
                case TimeSpan _:
                    TypeValue = VariableTypeEnum.TimeValue;
                    break;
            }

            translateFormatviaType();
        }

        public void translateFormatviaType()
        {
            //for all numeric types => continue as if you are using a StringFormatter
            switch (TypeValue)
            {
                case VariableTypeEnum.Float:
                    // DefaultFormat has to be set before translateFormatNumeric, which uses it for
                    // empty or unsupported formats.
                    DefaultFormat = "F5";
                    translateFormatNumeric();
                    break;
                case VariableTypeEnum.Double:
                    DefaultFormat = "F8";
                    translateFormatNumeric();
                    break;
                // The time path reads no DefaultFormat, so it is left as it was.
                case VariableTypeEnum.TimeValue:
                    translateFormatTime();
                    break;
            }
        }
    }
}
