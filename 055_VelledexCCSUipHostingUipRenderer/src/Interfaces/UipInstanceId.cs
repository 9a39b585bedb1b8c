using System;
using System.Text;
using Fdi;

using Velledex.CCS.Common.Logging.Interfaces;
using IFormattable = Velledex.CCS.Common.Logging.Interfaces.IFormattable;

namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
    /// <summary>
    /// Universal identifier for a UIP renderer host instance (UIP).
    /// </summary>
    public class UipInstanceId : InvokeId, Velledex.CCS.UipHosting.Interfaces.IUipInstanceId, IEquatable<Velledex.CCS.UipHosting.Interfaces.IUipInstanceId>, IFormattable
    {
        private Guid _uipId;
        private Guid _instanceId;

        /// <summary>
        /// The UIP's unique identifier.
        /// </summary>
        public Guid UipId
        {
            get { return _uipId; }
            private set { _uipId = value; }
        }

        /// <summary>
        /// The instance's unique identifier.
        /// </summary>
        public Guid InstanceId
        {
            get { return _instanceId; }
            private set { _instanceId = value; }
        }

        /// <summary>
        /// Constructs an instance of this type from a UIP ID and a instance ID.
        /// </summary>
        /// <param name="uipId">The UIP's ID.</param>
        /// <param name="instanceId">The instance's ID.</param>
        private UipInstanceId(Guid uipId, Guid instanceId)
        {
            // Kept private so every public construction gets a fresh InstanceId; two separately
            // created ids for the same UIP never compare equal.
            UipId = uipId;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Constructs an instance of this type from a UIP ID, creating a new instance ID.
        /// </summary>
        /// <param name="uipId">The UIP's ID.</param>
        public UipInstanceId(Guid uipId)
            : this(uipId, Guid.NewGuid())
        {
        }

        /// <summary>
        /// Returns true if this type is equal to another of this type.
        /// </summary>
        /// <param name="containerViewModel">The other visualization instance ID.</param>
        /// <returns>Whether an equal type was provided.</returns>
        public bool Equals(Velledex.CCS.UipHosting.Interfaces.IUipInstanceId containerViewModel)
        {
            // The cast throws InvalidCastException if another IUipInstanceId implementation is
            // passed; a null argument is cast without error and yields false.
            return this == (UipInstanceId) containerViewModel;
        }

        /// <summary>
        /// Returns true if this type is equal to another object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>Whether an equal type is contained in the other object.</returns>
        public override bool Equals(object other)
        {
            // Non-IUipInstanceId objects become null here and so compare unequal.
            return Equals(other as Velledex.CCS.UipHosting.Interfaces.IUipInstanceId);
        }

        /// <summary>
        /// Returns the hash code for this type.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hashCode = 0;

            // Empty Guids are skipped so they add nothing to the hash.
            if (UipId != Guid.Empty)
            {
                hashCode ^= UipId.GetHashCode();
            }

            if (InstanceId != Guid.Empty)
            {
                hashCode ^= InstanceId.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Returns true if the specified visualization instance IDs are equal.
        /// </summary>
        /// <param name="uipInstanceId1">The first visualization instance ID.</param>
        /// <param name="uipInstanceId2">The second visualization instance ID.</param>
        /// <returns>Whether the specified visualization instance IDs are equal.</returns>
        public static bool operator ==(UipInstanceId uipInstanceId1, UipInstanceId uipInstanceId2)
        {
            // Same reference is equal even when ids are empty, so an empty-id instance still
            // equals itself.
            if (ReferenceEquals(uipInstanceId1, uipInstanceId2))
            {
                return true;
            }
            else if (ReferenceEquals(uipInstanceId1, null) ||
                ReferenceEquals(uipInstanceId2, null))
            {
                return false;
            }
            else if (uipInstanceId1.UipId == Guid.Empty ||
                uipInstanceId1.InstanceId == Guid.Empty ||
                uipInstanceId2.UipId == Guid.Empty ||
                uipInstanceId2.InstanceId == Guid.Empty)
            {
                // Any empty Guid on either side makes the pair unequal, even if both sides hold
                // the same empty values.
                return false;
            }
            else
            {
                return uipInstanceId1.UipId.Equals(uipInstanceId2.UipId) &&
                    uipInstanceId1.InstanceId.Equals(uipInstanceId2.InstanceId);
            }
        }

        /// <summary>
        /// Returns true if the specified visualization instance Ids are not equal.
        /// </summary>
        /// <param name="uipInstanceId1">The first visualization instance Id.</param>
        /// <param name="uipInstanceId2">The second visualization instance Id.</param>
        /// <returns>Whether the specified visualization instance IDs are not equal.</returns>
        public static bool operator !=(UipInstanceId uipInstanceId1, UipInstanceId uipInstanceId2)
        {
            return !(uipInstanceId1 == uipInstanceId2);
        }

        /// <summary>
        /// Formats a UIP instance ID for logging provides.
        /// </summary>
        /// <param name="indentationCount">The number of indentations to apply to the UIP instance ID.</param>
        /// <param name="formatter">The formatter to use during formatting.</param>
        /// <returns>The formatted UIP instance ID.</returns>
        public string Format(uint indentationCount, IFormatter formatter)
        {
            var indentation = formatter.GetIndentation(indentationCount);
            var sb = new StringBuilder();
            // Output is the type name, then one indented line each for UipId and InstanceId, e.g.
            // with a four-space indentation "UipInstanceId\n    UipId: ...\n    InstanceId: ...".
            // formatter must not be null.
            sb.Append(typeof(UipInstanceId).Name);
            sb.AppendLine();
            sb.AppendLine(String.Format("{0}UipId: {1}", indentation, UipId.ToString()));
            sb.AppendLine(String.Format("{0}InstanceId: {1}", indentation, InstanceId.ToString()));


            return sb.ToString();
        }
    }
}
