/*
 * Converts a raw parameter value from the wrapper into the form the workspace expects, chosen by
 * the variable type and, for integers, by the byte size. Signed integers are sign-extended from
 * their byte width, and packed date, date-time and time values are unpacked from bit fields into
 * DateTime or TimeSpan. Byte arrays are cast, enumerations are widened to ulong, and other types
 * pass through. On a false result the out value is still the input, because it is assigned before
 * the switch; invalid dates and failed byte-array casts are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Values;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Values
{
	public class WrapperParameterValueObjectConverter : IWrapperParameterValueObjectConverter
	{
		readonly ILogger _logger;

		/// <summary>
		/// Indexed by byte size minus one: for width n, Item1 is 2^(8n-1), the first value with the
		/// sign bit set, and Item2 is 2^(8n), the full range of that width.
		/// </summary>
		readonly Tuple<long, long>[] _borderValues = new Tuple<long, long>[]
		{
			new Tuple<long, long>(128, 256),
			new Tuple<long, long>((int)Math.Pow(2, 15), (int)Math.Pow(2, 16)),
			new Tuple<long, long>((int)Math.Pow(2, 23), (int)Math.Pow(2, 24)),
			new Tuple<long, long>((long)Math.Pow(2, 31), (long)Math.Pow(2, 32)),
			new Tuple<long, long>((long)Math.Pow(2, 39), (long)Math.Pow(2, 40)),
			new Tuple<long, long>((long)Math.Pow(2, 47), (long)Math.Pow(2, 48)),
			new Tuple<long, long>((long)Math.Pow(2, 55), (long)Math.Pow(2, 56))
		};

		public WrapperParameterValueObjectConverter(ILogger logger)
		{
			_logger = logger;
		}

		public bool ConvertWrapperParameterValueToWorkspaceParameterValue(VariableTypeEnum varTypeEnum, uint size, object valueFromWrapper, out object valueForCCS)
		{
			var result = false;
			long lval;
			long totalValue;
			uint milliseconds;
			int days, hours, minutes, seconds;
			int year, month, day;
			TimeSpan timeSpan;
			DateTime baseTime;

			//  Need to have this set for the case where no conversion takes place
			valueForCCS = valueFromWrapper;

			switch (varTypeEnum)
			{
				case VariableTypeEnum.Integer:
					lval = Convert.ToInt64(valueFromWrapper);
					// Sizes of 8 or more, and values below the sign bit of their width, are
					// already right as a long and are kept unchanged.
					if (size >= 8 || lval < _borderValues[size - 1].Item1)
					{
						valueForCCS = lval;
						result = true;
					}
					else if (lval / _borderValues[size - 1].Item1 <= 1)
					{
						// Only values in [Item1, Item2) reach here, so the modulo and the
						// subtraction together take off Item2: for size 1 and 200, 200 % 128 = 72,
						// then 72 - 128 = -56. Values at or above Item2 match neither branch and
						// return false.
						lval %= _borderValues[size - 1].Item1;
						if (lval >= 0 && lval < _borderValues[size - 1].Item2)
							lval -= _borderValues[size - 1].Item1;
						valueForCCS = lval;
						result = true;
					}
					break;
				case VariableTypeEnum.UnsignedInteger:
				case VariableTypeEnum.Float:
					result = true;
					break;
				case VariableTypeEnum.Octet:
				case VariableTypeEnum.BitString:
					try
					{
						valueForCCS = (byte[])valueFromWrapper;
						result = true;
					}
					catch (Exception ex)
					{
						var exceptionLogEntry = new LogEntry("Exception thrown while attempting to set to octet string", new List<string>() { "General", "BuiltinSupport" },
							new Dictionary<string, object>() { { "Exception", ex } }, TraceEventType.Error);
						_logger.Log(exceptionLogEntry);
					}
					break;
				case VariableTypeEnum.Date:
					var dateValue = Convert.ToInt32(valueFromWrapper);
					// The low byte holds years since 1900, the second byte the month and the third
					// byte the day; an impossible combination makes the DateTime constructor
					// throw, which is logged and returns false.
					year = (dateValue & 0xff) + 1900;
					month = (dateValue & 0xff00) >> 8;
					day = (dateValue & 0xff0000) >> 16;
					try
					{
						valueForCCS = new DateTime(year, month, day);
						result = true;
					}
					catch (Exception ex)
					{
						var exceptionLogEntry = new LogEntry(string.Format("Exception thrown while attempting to set to MM/DD/YYYY = {0}/{1}/{2}", month, day, year), new List<string>() { "General", "BuiltinSupport" },
							new Dictionary<string, object>() { { "Exception", ex } }, TraceEventType.Error);
						_logger.Log(exceptionLogEntry);
					}
					break;
				case VariableTypeEnum.DateTime:
					totalValue = Convert.ToInt64(valueFromWrapper);
					// Bit fields: bits 0-6 are years since 2000, bits 8-13 the month, bits 16-20
					// the day, bits 24-28 the hour and bits 32-37 the minute.
					year = (int)(totalValue & 0x7fL) + 2000;
					month = (int)(totalValue & 0x3f00L) >> 8;
					day = (int)(totalValue & 0x1f0000L) >> 16;
					hours = (int)(totalValue & 0x1f000000L) >> 24;
					minutes = (int)((totalValue & 0x3f00000000L) >> 32);
					// Bits 40-55 carry milliseconds; integer division by 1000 keeps whole seconds
					// and drops the fraction.
					seconds = (int)(((totalValue & 0x00ffff0000000000L) >> 40) / 1000);
					try
					{
						valueForCCS = new DateTime(year, month, day, hours, minutes, seconds);
						result = true;
					}
					catch (Exception ex)
					{
						var exceptionLogEntry = new LogEntry(string.Format("Exception thrown while attempting to set to MM/DD/YYYY HH:MM:SS = {0}/{1}/{2} {3}:{4}:{5}", month, day, year, hours, minutes, seconds),
							new List<string>() { "General", "BuiltinSupport" }, new Dictionary<string, object>() { { "Exception", ex } }, TraceEventType.Error);
						_logger.Log(exceptionLogEntry);
					}
					break;
				case VariableTypeEnum.TimeValue:
					totalValue = Convert.ToInt64(valueFromWrapper);
					// Bits 16-51 carry milliseconds and the low 16 bits a day count; the cast to
					// uint keeps only the lower 32 bits of the millisecond field.
					milliseconds = (uint)((totalValue & 0x000fffffffff0000L) >> 16);
					days = (int)(totalValue & 0x000000000000ffffL);
					hours = 0;
					if (milliseconds != 0)
						hours = Convert.ToInt32(milliseconds / 3600000u);
					// Milliseconds are split by successive subtraction: 3723500 gives 1 hour, then
					// 123500 / 60000 = 2 minutes, then 3500 / 1000 = 3 seconds, and the leftover
					// 500 ms is dropped.
					minutes = Convert.ToInt32(((long)milliseconds - hours * 60 * 60 * 1000) / 60000L);
					seconds = Convert.ToInt32(((long)milliseconds - (hours * 60 * 60 * 1000 + minutes * 60 * 1000)) / 1000L);

					timeSpan = new TimeSpan(days, hours, minutes, seconds);
					// The decoded span is an offset from this fixed base, giving an absolute
					// DateTime.
					baseTime = new DateTime(1984, 1, 1);
					valueForCCS = baseTime.Add(timeSpan);
					result = true;
					break;
				// Same layout as TimeValue, but returned as a bare TimeSpan.
				case VariableTypeEnum.Time:
					totalValue = Convert.ToInt64(valueFromWrapper);
					milliseconds = (uint)((totalValue & 0x000fffffffff0000L) >> 16);
					days = (int)(totalValue & 0x000000000000ffffL);
					hours = 0;
					if (milliseconds != 0)
						hours = Convert.ToInt32(milliseconds / 3600000u);
					minutes = Convert.ToInt32(((long)milliseconds - hours * 60 * 60 * 1000) / 60000L);
					seconds = Convert.ToInt32(((long)milliseconds - (hours * 60 * 60 * 1000 + minutes * 60 * 1000)) / 1000L);

					timeSpan = new TimeSpan(days, hours, minutes, seconds);
					valueForCCS = timeSpan;
					result = true;
					break;
				case VariableTypeEnum.Enumerated:
					valueForCCS = Convert.ToUInt64(valueFromWrapper);
					result = true;
					break;
				default:
					result = true;
					break;
			}

			return result;
		}
	}
}
