/*
 * Wrapper error status whose equality and hash code depend only on its status data, ignoring
 * status type and inner status.
 */
using System;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    using Velledex.CCS.Common.Status;

    public class EddWrapperStatus : Status
    {
        public EddWrapperStatus() : base()
        {

        }

        public EddWrapperStatus(object data):base(data, StatusType.EddWrapperError, false)
        {

        }

        public EddWrapperStatus(object data, StatusType type, Status innerStatus) : base(data, type, innerStatus, false)
        {
        }

        public override bool Equals(object obj)
        {
            if(!(obj is EddWrapperStatus))
            {
                return false;
            }

            var status = obj as EddWrapperStatus;
            // Data that is equal by ==, which covers both being null, returns true without calling
            // Equals.
            if(StatusData == status.StatusData)
            {
                return true;
            }

            // Reaching here with null data means the other side is non-null, so they differ.
            if(StatusData == null)
            {
                return false;
            }

            return StatusData.Equals(status.StatusData);
        }

        public override int GetHashCode()
        {
            // Null data hashes to 0, consistent with Equals treating two null data values as
            // equal.
            return StatusData?.GetHashCode() ?? 0;
        }
    }
}
