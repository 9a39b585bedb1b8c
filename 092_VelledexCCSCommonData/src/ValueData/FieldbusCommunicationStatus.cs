/*
 * Holds a fieldbus error report as three bytes, an add code, error class and error code, and
 * compares them field by field for equality.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class FieldbusCommunicationStatus : CommunicationResponse
    {
        public byte AddCode { get; private set; }
        public byte ErrorClass { get; private set; }
        public byte ErrorCode { get; private set; }

        public FieldbusCommunicationStatus(byte addCode, byte errorClass, byte errorCode)
        {
            AddCode = addCode;
            ErrorClass = errorClass;
            ErrorCode = errorCode;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FieldbusCommunicationStatus))
            {
                return false;
            }


            var other = obj as FieldbusCommunicationStatus;

            if (AddCode != other.AddCode
                || ErrorClass != other.ErrorClass)
            {
                return false;
            }

            return ErrorCode == other.ErrorCode;
        }

        public override int GetHashCode()
        {
            // XOR of the three bytes, so different triples can collide: (1, 2, 3) and (0, 0, 0)
            // both give 0, though Equals still tells them apart.
            return Convert.ToInt32(AddCode) ^ Convert.ToInt32(ErrorClass) ^ Convert.ToInt32(ErrorCode);
        }
    }
}
