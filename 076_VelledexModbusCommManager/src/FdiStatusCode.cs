/*
 * Wraps a service status enum value as its integer code and description text, and classifies
 * codes: zero counts as good and any other value as an error.
 */
using System;
using Velledex.Modbus.Configuration;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Enumeration Class
    /// </summary>
    public class FdiStatusCode
    {
        #region private members
        private int _ServiceErrorCode;
        private string _ServiceErrorDesc;

        #endregion

        #region public members
        public int ServiceErrorCode
        {
            get
            {
                return this._ServiceErrorCode;
            }
        }

        public string ServiceErrorDesc
        {
            get
            {
                return this._ServiceErrorDesc;
            }
        }

        #endregion

        #region public members
        public FdiStatusCode(Enum statusCode)
        {
            // The enum's name is parsed back into a boxed value and unboxed as int, so the enum's
            // underlying type must be int or the cast throws InvalidCastException.
            this._ServiceErrorCode = (int)Enum.Parse(statusCode.GetType(), statusCode.ToString());
            this._ServiceErrorDesc = Modbus.Common.Utils.EnumUtility.GetEnumDescription(statusCode);
        }

        /// <summary>
        /// A null argument throws NullReferenceException here, while IsError(null) returns false.
        /// </summary>
        public static bool IsGood(FdiStatusCode code)
        {
            return (code.ServiceErrorCode == 0);
        }

        public static bool IsGood(int code)
        {
            return (code == 0);
        }

        public static bool IsError(FdiStatusCode code)
        {
            return ((code != null) && (code.ServiceErrorCode != 0));
        }

        public static bool IsError(int code)
        {
            return code != 0;
        }

        #endregion
    }
}
