/*
 * Pairs a one-byte communication code with a command number as a kind of communication response.
 * Two statuses are equal only when both fields match, and the hash combines the same two fields.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
    {
    /// <summary>
    /// Has no members of its own; it is a shared base type for response classes such as
    /// CommunicationStatus.
    /// </summary>
    public abstract class CommunicationResponse
        {
        }

    public class CommunicationStatus : CommunicationResponse
        {
        public byte CommunicationCode { get; private set; }

        public uint CommandNumber { get; private set; }

        public CommunicationStatus(byte communicationCode, uint commandNumber)
            {
            this.CommunicationCode = communicationCode;
            this.CommandNumber = commandNumber;
            }

        public override bool Equals(object obj)
            {
            if (!(obj is CommunicationStatus))
                {
                return false;
                }

            var other = obj as CommunicationStatus;

            if (this.CommunicationCode != other.CommunicationCode)
                {
                return false;
                }

            return this.CommandNumber == other.CommandNumber;
            }

        /// <summary>
        /// For example, code 3 with command number 5 hashes to 3 XOR 5 = 6.
        /// </summary>
        public override int GetHashCode()
            {
            // A CommandNumber above int.MaxValue wraps to a negative value here.
            return Convert.ToInt32(this.CommunicationCode) ^ unchecked((int)this.CommandNumber);
            }
        }
    }
