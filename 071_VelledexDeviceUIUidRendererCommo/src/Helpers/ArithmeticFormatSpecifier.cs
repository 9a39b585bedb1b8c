/*
 * Builds a fixed table of default number-format settings for three value kinds (Double, Int and
 * Unsigned) and exposes it through DefaultFormatConversionTypeList. The constructor stores the
 * logger and then calls SetDefaultParamFormatConversionTypeList. That method asks
 * GetDefaultFloatPointConversionTypeList for the Double group and calls
 * GetDefaultIntUintConversionTypeList once for each integer group. Each entry pairs a one-letter
 * conversion type and a byte size with a field width, a precision and a .NET standard format
 * string, and the first entry of each group is flagged as the default. Exceptions during building
 * are caught and logged rather than thrown, so a group list can come back empty or partly filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Helpers
{
    /// <summary>
    /// The Format Specifier as defined in the UID specification - page 77 of UID specification.
    /// </summary>
    public class ArithmeticFormatSpecifier
    {
        #region Structs

        /// <summary>
        /// Holds information, regarding the given Format of the Float Point.
        /// </summary>
        public struct ParamFormatConversionDef
        {
            /// <summary>
            /// Ex: e, f, g, E,...
            /// </summary>
            public char ConversionType;

            /// <summary>
            /// Array Size. Either 1 or greater.
            /// </summary>
            public int VarSize;

            /// <summary>
            /// Width, that contains.
            /// Ex: 12, 1.
            /// </summary>
            public int VarWidth;

            /// <summary>
            /// Precision.
            /// </summary>
            public int VarPrecision;

            /// <summary>
            /// .NET Format representation for each of the Conversion types.
            /// Ex:
            /// E - E
            /// D - F
            /// G - G
            /// </summary>
            public string DotNetFormat;

            /// <summary>
            /// Set to true only on the first entry of each group built here; every other entry
            /// keeps the bool default of false. In the Double group this flag, together with
            /// precision and format, separates the two entries that share ConversionType 'G'.
            /// </summary>
            public bool IsDefault;
        }

        /// <summary>
        /// Holds information, regarding the given Format of the Float Point.
        /// </summary>
        public struct GroupedParamFormatConversionType
        {
            /// <summary>
            /// Floating point / Integer.
            /// Byte / Unsigned / Signed.
            /// </summary>
            public ArithmeticValueType VarType;

            /// <summary>
            /// Describes the properties / or capabilities of the Varable for Conversion..
            /// </summary>
            public List<ParamFormatConversionDef> ConversionTypeDef;
        }

        #endregion

        #region Private,Public, PRotected Fields

        private StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Default Formate Specifier Supported Formates.
        /// </summary>
        public readonly string SupportedTypes = "dDeEfFgGiIlLoOuUxX";

        /// <summary>
        /// Logger passed to the constructor; the three builder methods report any exception they
        /// catch through it, so it has to be assigned before the table is built.
        /// </summary>
        private readonly ILogger mLog;

        /// <summary>
        /// Table built once in the constructor, with one group per value kind in the order Double,
        /// Int, Unsigned; nothing shown here changes it afterwards.
        /// </summary>
        private List<GroupedParamFormatConversionType> mDefaultParamFormatConversionTypeList;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ArithmeticFormatSpecifier(ILogger logger)
        {
            // Assigned before the table is built because the builders called next log through this
            // field when they catch an exception.
            mLog = logger;

            #region Sets up the Default Conversion Types List.

            // Builds the whole default table inside the constructor, so the list is populated
            // before the new instance reaches its caller.
            SetDefaultParamFormatConversionTypeList();

            #endregion
        }

        #endregion

        #region Public Methods.

        /// <summary>
        /// Default Conversion Types List.
        /// </summary>
        public List<GroupedParamFormatConversionType> DefaultFormatConversionTypeList
        {
            // Returns the list object the class holds, not a copy, so a caller that adds or
            // removes groups changes the table for every other user of this instance. Entries are
            // structs, so changing a field on an entry read from the list does not alter the
            // stored entry unless it is written back.
            get { return mDefaultParamFormatConversionTypeList; }
        }

        #endregion

        #region Private Methods.

        /// <summary>
        /// Builds the ten entries of the Double group, all with size 1. Width is 18 for the F, G
        /// and E entries, 16 for X and 15 for O, D, I, L and U, and only the F, G and E entries
        /// carry a non-zero precision.
        /// </summary>
        List<ParamFormatConversionDef> GetDefaultFloatPointConversionTypeList()
        {
            #region Default float point Conversion types.

            // Starts as an empty list so that, if building the table below throws, the method
            // still returns a non-null, empty list after logging.
            List<ParamFormatConversionDef> fpConvList = new List<ParamFormatConversionDef>();
            try
            {
                // The whole table is built in a single assignment, so it is either fully assigned
                // or not assigned at all; a failure leaves the empty list from above in place.
                fpConvList = new List<ParamFormatConversionDef>()
                {
                    new ParamFormatConversionDef()
                    {
                         // This first 'G' entry is the floating-point default: precision 3 with
                         // .NET format "F" (fixed point). The later 'G' entry uses precision 8 and
                         // format "G". Because both share the letter, a search on ConversionType
                         // alone returns whichever comes first unless IsDefault or precision is
                         // also checked.
                         ConversionType = 'G',

                        VarSize = 1,

                        VarWidth = 18,

                        VarPrecision = 3,

                        DotNetFormat = "F",

                        IsDefault = true
                    },

                    new ParamFormatConversionDef()
                    {
                        ConversionType = 'F',

                        VarSize = 1,

                        VarWidth = 18,

                        VarPrecision = 8,

                        DotNetFormat = "F",
                    },

                     new ParamFormatConversionDef()
                    {
                        ConversionType = 'G',

                        VarSize = 1,

                        VarWidth = 18,

                        VarPrecision = 8,

                        DotNetFormat = "G",
                    },
                     new ParamFormatConversionDef()
                    {
                        ConversionType = 'E',

                        VarSize = 1,

                        VarWidth = 18,

                        VarPrecision = 8,

                        DotNetFormat = "E",
                    },

                    new ParamFormatConversionDef()
                    {
                        ConversionType = 'O',

                        VarSize = 1,

                        VarWidth = 15,

                        VarPrecision = 0,

                        DotNetFormat = "F",
                    },

                     new ParamFormatConversionDef()
                    {
                        ConversionType = 'X',

                        VarSize = 1,

                        VarWidth = 16,

                        VarPrecision = 0,

                        DotNetFormat = "X",
                    },

                       new ParamFormatConversionDef()
                    {
                        ConversionType = 'D',

                        VarSize = 1,

                        VarWidth = 15,

                        VarPrecision = 0,

                        DotNetFormat = "F",
                    },

                     new ParamFormatConversionDef()
                    {
                         ConversionType = 'I',

                        VarSize = 1,

                        VarWidth = 15,

                        VarPrecision = 0,

                        DotNetFormat = "F",
                    },

                     new ParamFormatConversionDef()
                    {
                         ConversionType = 'L',

                        VarSize = 1,

                        VarWidth = 15,

                        VarPrecision = 0,

                        DotNetFormat = "F",
                    },

                     new ParamFormatConversionDef()
                    {
                         ConversionType = 'U',

                        VarSize = 1,

                        VarWidth = 15,

                        VarPrecision = 0,

                        DotNetFormat = "F",
                    }
                };
            }
            catch (Exception exc)
            {
                // The exception object is attached under the key "Exception" and logged as an
                // error, and it is not rethrown; the caller then receives the empty list.
                RendererLogEntry.ParameterLogEntry logObject = new ParameterLogEntry("Error in ArithmeticFormatSpecifier::GetDefaultIntUintConversionTypeList", TraceEventType.Error);
                logObject.ExtendedProperties.Add("Exception", exc);
                mLog.Log(logObject);
            }

            #endregion

            // Returns either the full ten-entry list or, after a logged failure, an empty one.
            return (fpConvList);
        }

        /// <summary>
        /// Default String Representation of each of the conversion types.
        /// </summary>
        /// <returns></returns>
        List<ParamFormatConversionDef> GetDefaultIntUintConversionTypeList(ArithmeticValueType aType)
        {

            #region Default Int/ Uint Conversion types.

            // Same fallback as the floating-point builder, an empty list if nothing succeeds. A
            // failure part way through the Add calls below returns the entries added so far.
            List<ParamFormatConversionDef> fpConvList = new List<ParamFormatConversionDef>();
            try
            {
                // Three general entries come first and are not tied to a byte size. G (width 20,
                // precision 6) is the default, and F and E use width 12 with precision 6. G and F
                // map to .NET "D" (decimal integer), while E maps to "E" (exponential).
                fpConvList = new List<ParamFormatConversionDef>()
                {
                    new ParamFormatConversionDef()
                    {
                         ConversionType = 'G',

                        VarSize = 1,

                        VarWidth = 20,

                        VarPrecision = 6,

                        DotNetFormat = "D",

                        IsDefault = true
                    },

                    new ParamFormatConversionDef()
                    {
                        ConversionType = 'F',

                        VarSize = 1,

                        VarWidth = 12,

                        VarPrecision = 6,

                        DotNetFormat = "D",
                    },

                     new ParamFormatConversionDef()
                    {
                        ConversionType = 'E',

                        VarSize = 1,

                        VarWidth = 12,

                        VarPrecision = 6,

                        DotNetFormat = "E",
                    },

                };

                #region 1 byte.

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'D',

                    VarSize = 1,

                    VarWidth = 4,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'U',

                    VarSize = 1,

                    VarWidth = 4,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });



                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'L',

                    VarSize = 1,

                    VarWidth = 4,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'I',

                    VarSize = 1,

                    VarWidth = 4,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                #endregion

                #region 2 Byte.

                // 2-byte block: width 6 fits -32768 and also the unsigned maximum 65535, which has
                // 5 digits.
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'D',

                    VarSize = 2,

                    VarWidth = 6,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'U',

                    VarSize = 2,

                    VarWidth = 6,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'L',

                    VarSize = 2,

                    VarWidth = 6,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {
                    ConversionType = 'I',

                    VarSize = 2,

                    VarWidth = 6,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                #endregion

                #region 4 Byte.

                // 4-byte block: width 11 fits -2147483648; the unsigned maximum 4294967295 needs
                // 10.
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'D',

                    VarSize = 4,

                    VarWidth = 11,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'U',

                    VarSize = 4,

                    VarWidth = 11,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'L',

                    VarSize = 4,

                    VarWidth = 11,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'I',

                    VarSize = 4,

                    VarWidth = 11,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                #endregion

                #region 8 Byte.

                // 8-byte block: width 20 fits both -9223372036854775808 and the unsigned maximum
                // 18446744073709551615, each 20 characters long.
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'D',

                    VarSize = 8,

                    VarWidth = 20,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'U',

                    VarSize = 8,

                    VarWidth = 20,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'L',

                    VarSize = 8,

                    VarWidth = 20,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'I',

                    VarSize = 8,

                    VarWidth = 20,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                #endregion

                #region Octal.

                // Octal entries take their width from the number of base-8 digits that cover every
                // bit of the size, with 3 bits per digit rounded up. So 8 bits give 3 digits, 16
                // bits give 6, 32 bits give 11 and 64 bits give 22.
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'O',

                    VarSize = 1,

                    VarWidth = 3,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'O',

                    VarSize = 2,

                    VarWidth = 6,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'O',

                    VarSize = 4,

                    VarWidth = 11,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                // 64 bits at 3 bits per digit: 21 digits cover 63 bits, and the last bit needs a
                // 22nd digit.
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'O',

                    VarSize = 8,

                    VarWidth = 22,

                    VarPrecision = 0,

                    DotNetFormat = "D",
                });

                #endregion

                #region Hex.

                // Hex entries use .NET "X" with two digits per byte, so widths are 2, 4, 8 and 16
                // for sizes 1, 2, 4 and 8. For example, 255 in one byte fills exactly "FF".
                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'X',

                    VarSize = 1,

                    VarWidth = 2,

                    VarPrecision = 0,

                    DotNetFormat = "X",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'X',

                    VarSize = 2,

                    VarWidth = 4,

                    VarPrecision = 0,

                    DotNetFormat = "X",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'X',

                    VarSize = 4,

                    VarWidth = 8,

                    VarPrecision = 0,

                    DotNetFormat = "X",
                });

                fpConvList.Add(new ParamFormatConversionDef()
                {

                    ConversionType = 'X',

                    VarSize = 8,

                    VarWidth = 16,

                    VarPrecision = 0,

                    DotNetFormat = "X",
                });

                #endregion
            }
            catch (Exception exc)
            {
                // Logged and swallowed like the other builders; the caller gets whatever entries
                // were added before the failure.
                RendererLogEntry.ParameterLogEntry logObject = new ParameterLogEntry("Error in ArithmeticFormatSpecifier::GetDefaultIntUintConversionTypeList", TraceEventType.Error);
                logObject.ExtendedProperties.Add("Exception", exc);
                mLog.Log(logObject);
            }

            #endregion

            // With no failure the list holds 27 entries: 3 general, 16 decimal-family (four
            // letters times four sizes), 4 octal and 4 hex.
            return (fpConvList);
        }

        /// <summary>
        /// Sets up the list of Default Conversion Types - F,E,G, with different widths etc.
        /// </summary>
        void SetDefaultParamFormatConversionTypeList()
        {

            // Any exception while building the groups is caught and logged here, so constructing
            // the class does not throw because of it.
            try
            {
                #region Default Conversion Types..

                // A new list replaces any earlier one, so the table holds only the three groups
                // added below.
                mDefaultParamFormatConversionTypeList = new List<GroupedParamFormatConversionType>();

                // The Double group takes the floating-point entries. The order in which groups are
                // added here is the order callers see when they walk the list.
                mDefaultParamFormatConversionTypeList.Add(new GroupedParamFormatConversionType() { VarType = ArithmeticValueType.Double, ConversionTypeDef = GetDefaultFloatPointConversionTypeList() });
                // Int and Unsigned each make their own call to the integer builder, so each group
                // gets its own list object; adding to one group's list leaves the other unchanged.
                mDefaultParamFormatConversionTypeList.Add(new GroupedParamFormatConversionType() { VarType = ArithmeticValueType.Int, ConversionTypeDef = GetDefaultIntUintConversionTypeList(ArithmeticValueType.Int) });
                mDefaultParamFormatConversionTypeList.Add(new GroupedParamFormatConversionType() { VarType = ArithmeticValueType.Unsigned, ConversionTypeDef = GetDefaultIntUintConversionTypeList(ArithmeticValueType.Unsigned) });

                #endregion
            }
            catch (Exception exc)
            {
                // If an exception stops the build, the field may be null (when it escapes before
                // the list is assigned) or hold only the groups added so far.
                // DefaultFormatConversionTypeList then returns it in that state.
                RendererLogEntry.ParameterLogEntry logObject = new ParameterLogEntry("Error in ArithmeticFormatSpecifier::SetDefaultParamFormatConversionTypeList", TraceEventType.Error);
                logObject.ExtendedProperties.Add("Exception", exc);
                mLog.Log(logObject);
            }
        }

        #endregion
    }
}
