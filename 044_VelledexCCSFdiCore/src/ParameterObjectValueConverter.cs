   /*
    * Converts a raw variable value into a typed value, chosen by the variable's type and byte
    * size. One method does all the work in a single switch. Integers narrower than 8 bytes are
    * sign-extended using a per-size lookup table. Packed time, date and date-time integers are
    * unpacked into TimeSpan or DateTime, and boolean and byte-array types are converted or cast.
    * Failed casts, boolean conversions and date constructions are logged and reported through a
    * false return, and the protocol decides how two-digit date-time years get their century.
    */
   using System;
   using System.Diagnostics;
   using System.Collections.Generic;
   using Velledex.CCS.Common.Data;
   using Velledex.CCS.Common.Logging.Interfaces;

   namespace Velledex.CCS.Fdi.Core
   {
       public class ParameterObjectValueConverter: IParameterObjectValueConverter
       {
           // External declarations
           private readonly IProtocol m_protocol;
           /// <summary>
           /// Receives error entries for failed boolean, byte-array and date conversions.
           /// m_protocol above is read only to pick the century rule for date-time years.
           /// </summary>
           private readonly ILogger m_logger;

           // Local declarations
           private readonly Tuple<long, long>[] m_maxMinByteSizeHelper = new Tuple<long, long>[] {
               new Tuple<long, long>(128, 256),                                   // 1 byte variable size
               new Tuple<long, long>(32768, 32768 << 1),                          // 2 byte variable size
               new Tuple<long, long>(8388608, 8388608 << 1),                      // 3 byte variable size
               new Tuple<long, long>(2147483648, 2147483648L << 1),               // 4 byte variable size
               new Tuple<long, long>(549755813888, 549755813888 << 1),            // 5 byte variable size
               new Tuple<long, long>(140737488355328, 140737488355328 << 1),      // 6 byte variable size
               new Tuple<long, long>(36028797018963968, 36028797018963968 << 1),    // 7 byte variable size
           };

           // **************************************************************************
           // CONSTRUCTION
           // **************************************************************************
           public ParameterObjectValueConverter(IProtocol protocol, ILogger logger)
           {
               m_protocol = protocol;
               m_logger = logger;
           }

           // **************************************************************************
           // SUPPORT
           // **************************************************************************
           public bool ConvertRawEddValueToCcsValue(VariableTypeEnum varTypeEnum, uint size, Object rawEddValue, out Object ccsValue)
           {
               Boolean converted = false;
               Int64 varValue = 0;
               Int32 dateValue = 0;
               Int32 month = 0;
               Int32 day = 0;
               Int32 year = 0;
               Int32 century = 0;
               Int32 fullYear = 0;
               Int32 hours = 0;
               Int32 minutes = 0;
               Int32 seconds = 0;
               Int32 msecs = 0;
               Int32 days = 0;
               UInt32 millisecondsInDay = 0;

               converted = false;
               // ccsValue starts as the raw input, so any path that fails or leaves converted
               // false hands back the unconverted value. Unsigned, float, enumerated and any
               // unlisted type return it unchanged with true.
               ccsValue = rawEddValue;

               switch (varTypeEnum)
               {
                   case VariableTypeEnum.Integer:
                       // Convert.ToInt64 is not inside a try block, so a raw value it cannot
                       // convert throws out of this method instead of being logged.
                       varValue = Convert.ToInt64(rawEddValue);
                       // Values of 8 bytes or more already fill an Int64, so no sign extension is
                       // applied.
                       if (size >= 8)
                       {
                           ccsValue = varValue;
                           converted = true;
                       }
                       else
                       {
                           // Values below the sign bit are already positive
                           if (varValue < this.m_maxMinByteSizeHelper[size - 1].Item1)
                           {
                               ccsValue = varValue;
                               converted = true;
                           }
                           else if (varValue / this.m_maxMinByteSizeHelper[size - 1].Item1 <= 1)
                           {
                               // The modulo removes Item1 and the subtraction below removes it
                               // again, taking off twice Item1 in total. For one byte, 200 becomes
                               // 72 and then -56, and 255 becomes 127 and then -1.
                               varValue %= this.m_maxMinByteSizeHelper[size - 1].Item1;
                               // Test min and max bounds before applying the sign
                               if (varValue >= 0 && varValue < this.m_maxMinByteSizeHelper[size - 1].Item2)
                               {
                                   varValue -= this.m_maxMinByteSizeHelper[size - 1].Item1;
                               }
                               ccsValue = varValue;
                               converted = true;
                           }
                       }
                       break;

                   case VariableTypeEnum.UnsignedInteger:
                   case VariableTypeEnum.Float:
                   case VariableTypeEnum.Enumerated:
                   default:
                       converted = true;
                       break;

                   case VariableTypeEnum.Boolean:
                       try
                       {
                           // If the boolean conversion fails, the failure is logged and the method
                           // returns false with the raw value still in ccsValue.
                           ccsValue = Convert.ToBoolean(rawEddValue);
                           converted = true;
                       }
                       catch (Exception ex)
                       {
                           var logEntry = new LogEntry("Exception thrown while attempting to set to boolean",
                                                          new List<String>() { "General", "BuiltinSupport" },
                                                          new Dictionary<String, Object>() { { "Exception", ex } },
                                                          TraceEventType.Error);
                           this.m_logger.Log(logEntry);
                       }
                       break;

                   case VariableTypeEnum.Octet:
                       try
                       {
                           // Only a byte array, or null, which a reference cast lets through,
                           // succeeds here. Any other type raises InvalidCastException, which is
                           // logged.
                           ccsValue = (Byte[])rawEddValue;
                           converted = true;
                       }
                       catch (Exception ex)
                       {
                           var logEntry = new LogEntry("Exception thrown while attempting to set to octet string",
                                                          new List<String>() { "General", "BuiltinSupport" },
                                                          new Dictionary<String, Object>() { { "Exception", ex } },
                                                          TraceEventType.Error);
                           this.m_logger.Log(logEntry);
                       }
                       break;

                   case VariableTypeEnum.BitString:
                       try
                       {
                           // Bit strings use the same byte-array cast and failure logging as octet
                           // strings.
                           ccsValue = (Byte[])rawEddValue;
                           converted = true;
                       }
                       catch (Exception ex)
                       {
                           var logEntry = new LogEntry("Exception thrown while attempting to set to bit string",
                                                          new List<String>() { "General", "BuiltinSupport" },
                                                          new Dictionary<String, Object>() { { "Exception", ex } },
                                                          TraceEventType.Error);
                           this.m_logger.Log(logEntry);
                       }
                       break;

                   case VariableTypeEnum.BitEnumerated:
                       // The widening to UInt64 is not inside a try block, so negative or
                       // unconvertible input throws out of the method.
                       ccsValue = Convert.ToUInt64(rawEddValue);
                       converted = true;
                       break;

                   case VariableTypeEnum.TimeValue:
                       varValue = Convert.ToInt64(rawEddValue);
                       // Bits 16 to 51 hold milliseconds into the day and the low 16 bits hold a
                       // day count. Both are added to the base date built below.
                       millisecondsInDay = (UInt32)((varValue & 0x000FFFFFFFFF0000) >> 16);
                       days = (Int32)(varValue & 0x000000000000FFFF);
                       hours = 0;
                       if (millisecondsInDay != 0)
                       {
                           // Hours are whole multiples of 3600000 ms. The minutes and seconds
                           // lines below divide what remains after each larger unit is removed.
                           hours = Convert.ToInt32(millisecondsInDay / (60 * 60 * 1000));
                       }
                       minutes = Convert.ToInt32(((Int64)millisecondsInDay - hours * 60 * 60 * 1000) / (60 * 1000));
                       seconds = Convert.ToInt32(((Int64)millisecondsInDay - ((hours * 60 * 60 * 1000) + (minutes * 60 * 1000))) / (1000));
                       // Leftover milliseconds are dropped. For example, 3723500 ms with 2 days
                       // gives 1 h, 2 min and 3 s, a result two days and 01:02:03 past the base.
                       TimeSpan ts = new TimeSpan(days, hours, minutes, seconds, 0);
                       DateTime baseTs = new DateTime(1984, 1, 1);
                       var newTs = baseTs.Add(ts);
                       ccsValue = newTs;
                       converted = true;
                       break;

                   case VariableTypeEnum.Time:
                       varValue = Convert.ToInt64(rawEddValue);
                       // Uses the same bit layout as TimeValue, but the result is a duration. The
                       // TimeSpan constructor carries milliseconds over into larger units, so 1
                       // day with 90000 ms gives 1.00:01:30.
                       msecs = (Int32)((varValue & 0x000FFFFFFFFF0000) >> 16);
                       days = (Int32)(varValue & 0x000000000000FFFF);
                       ccsValue = new TimeSpan(days, 0, 0, 0, msecs);
                       converted = true;
                       break;

                   case VariableTypeEnum.Date:
                       dateValue = Convert.ToInt32(rawEddValue);
                       // Three bytes, low to high, hold the year as an offset from 1900, then the
                       // month, then the day. For example, a year byte of 100 gives 2000.
                       year = dateValue & 0xFF;
                       month = (dateValue & 0xFF00) >> 8;
                       day = (dateValue & 0xFF0000) >> 16;
                       if (year >= 0)
                       {
                           year += 1900;
                           try
                           {
                               // An impossible date, such as month 0 or day 0, makes the DateTime
                               // constructor throw. The exception is logged with the decoded parts
                               // and converted stays false.
                               ccsValue = new DateTime(year, month, day);
                               converted = true;
                           }
                           catch (Exception ex)
                           {
                               var logEntry = new LogEntry(String.Format("Exception thrown while attempting to set to MM/DD/YYYY = {0}/{1}/{2}", month, day, year),
                                                              new List<String>() { "General", "BuiltinSupport" },
                                                              new Dictionary<String, Object>() { { "Exception", ex } },
                                                              TraceEventType.Error);
                               this.m_logger.Log(logEntry);
                           }
                       }
                       break;

                   case VariableTypeEnum.DateTime:
                       varValue = Convert.ToInt64(rawEddValue);
                       // Packed fields: year byte in bits 0-7, month in bits 8-11, day in 16-20,
                       // hours in 24-28, minutes in 32-37, and milliseconds in 40-55.
                       year = (Int32)(varValue & 0x00000000000000FF);
                       month = (Int32)((varValue & 0x0000000000000F00) >> 8);
                       day = (Int32)((varValue & 0x00000000001F0000) >> 16);
                       hours = (Int32)((varValue & 0x000000001F000000) >> 24);
                       minutes = (Int32)((varValue & 0x0000003F00000000) >> 32);
                       msecs = (Int32)((varValue & 0x00FFFF0000000000) >> 40);
                       // The 16-bit millisecond field carries whole seconds too, so 30500 becomes
                       // 30 s and 500 ms.
                       seconds = msecs / 1000;
                       msecs -= (seconds * 1000);
                       if (year >= 0)
                       {
                           if (this.m_protocol is FieldbusProtocol)
                           {
                               // Fieldbus years are two digits placed relative to the current UTC
                               // century. With century 20, a year byte of 99 gives 1999 and 5
                               // gives 2005, so the result depends on the clock at run time.
                               century = DateTime.UtcNow.Year / 100;
                               // Two digit years above 70 belong to the previous century
                               if (year > 70)
                               {
                                   fullYear = (century - 1) * 100 + year;
                               }
                               else
                               {
                                   fullYear = century * 100 + year;
                               }
                           }
                           else
                           {
                               // Other protocols treat the byte as an offset from 1900, covering
                               // 1900 to 2155.
                               fullYear = year + 1900;
                           }
                           try
                           {
                               // The field widths allow values that DateTime rejects, such as
                               // hours above 23, minutes above 59 or month 0. These throw, are
                               // logged with the decoded parts, and leave converted false.
                               ccsValue = new DateTime(fullYear, month, day, hours, minutes, seconds, msecs);
                               converted = true;
                           }
                           catch (Exception ex)
                           {
                               var logEntry = new LogEntry(String.Format("Exception thrown while attempting to set to MM/DD/YYYY HH:MM:SS.mm = {0}/{1}/{2} {3}:{4}:{5}.{6}",
                                                                         month, day, fullYear, hours, minutes, seconds, msecs),
                                                              new List<String>() { "General", "BuiltinSupport" },
                                                              new Dictionary<String, Object>() { { "Exception", ex } },
                                                              TraceEventType.Error);
                               this.m_logger.Log(logEntry);
                           }
                       }
                       break;
               }

               // True means ccsValue holds a converted or passed-through value. False means it
               // still holds rawEddValue.
               return converted;
           }
       }
   }
