/*
 * Reports a device's reply to a command as a response code plus the id of the command item it
 * concerns, both fixed at construction. Equals and GetHashCode compare these two fields, and the
 * codes themselves are compared by the code's own Equals.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class DeviceResponseStatus : CommunicationResponse
    {
        public CommandResponseCode CommandResponseCode { get; private set; }
        public uint CommandItemId { get; private set; }

        public DeviceResponseStatus(CommandResponseCode commandResponseCode, uint commandItemID)
        {
            CommandResponseCode = commandResponseCode;
            CommandItemId = commandItemID;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DeviceResponseStatus))
            {
                return false;
            }


            var other = obj as DeviceResponseStatus;

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Same code reference (including both null) counts as equal here when the item ids
            // also match.
            if (ReferenceEquals(CommandResponseCode, other.CommandResponseCode)
                && CommandItemId == other.CommandItemId)
            {
                return true;
            }

            if (CommandItemId != other.CommandItemId)
            {
                return false;
            }

            // If only one code is null the two cannot be equal; both null with matching ids was
            // already accepted above.
            if (CommandResponseCode == null || other.CommandResponseCode == null)
            {
                return false;
            }

            return CommandResponseCode.Equals(other.CommandResponseCode);
        }

        public override int GetHashCode()
        {
            if (CommandResponseCode != null)
            {
                // The item id's own hash code covers the whole uint range.
                return CommandResponseCode.GetHashCode() ^ CommandItemId.GetHashCode();
            }

            // Every instance without a code hashes to 0 whatever its id, which stays consistent
            // with Equals because a null code only ever matches another null code.
            return 0;
        }
    }
}
