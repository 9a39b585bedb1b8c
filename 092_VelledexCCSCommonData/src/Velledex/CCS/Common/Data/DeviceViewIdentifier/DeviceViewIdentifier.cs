using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Velledex.CCS.Common.Data.DeviceViewIdentifier
{
    /// <summary>
    /// Represents a device view, whose members are identified by SystemId and ViewBrowseName.
    /// This object contains just the members that are sufficient to identify a device view
    /// on the server.
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class DeviceViewIdentifier : IEquatable<DeviceViewIdentifier>
    {
        /// <summary>
        /// System identifier
        /// </summary>
        public SystemId SystemId { get; private set; }

        /// <summary>
        /// Browse name 
        /// </summary>
        public string ViewBrowseName { get; private set; }

        /// <summary>
        /// Constructor for device view. Throws an argument exception if the systemid is null
        /// or if the browse name is not defined.
        /// </summary>
        /// <param name="systemId">system id</param>
        /// <param name="viewBrowseName">view browse name</param>
        public DeviceViewIdentifier(SystemId systemId, string viewBrowseName)
        {
            // Both parts are checked here so that GetHashCode and the equality operator can use
            // them without null checks.
            if (systemId == null)
            {
                throw new ArgumentNullException("systemId", "System ID is null");
            }

            if (String.IsNullOrEmpty(viewBrowseName))
            {
                // An empty name is rejected as well as a null one. Both cases raise
                // ArgumentNullException.
                throw new ArgumentNullException("viewBrowseName", "View Browse Name is null or empty");
            }

            SystemId = systemId;
            ViewBrowseName = viewBrowseName;
        }

        /// <summary>
        /// Compares two device view identifiers.
        /// </summary>
        /// <param name="id">the id to compare to</param>
        /// <returns>true if two identifiers are the same</returns>
        public bool Equals(DeviceViewIdentifier id)
        {
            // Delegates to operator ==, which holds the null handling and the part comparison.
            return this == id;
        } 

        /// <summary>
        /// Type safe equals
        /// </summary>
        /// <param name="other">compare to</param>
        /// <returns>true if they are the same</returns>
        public override bool Equals(object other)
        {
            // Any object that is not a DeviceViewIdentifier becomes null through "as" and so
            // compares unequal.
            return Equals(other as DeviceViewIdentifier);
        } 

        /// <summary>
        /// Hash code
        /// </summary>
        /// <returns>sum</returns>
        public override int GetHashCode()
        {
            // Sum of the two part hashes. Equal identifiers share both parts and so share the
            // hash. Overflow wraps in the default unchecked context.
            return SystemId.GetHashCode() + ViewBrowseName.GetHashCode();
        }

        /// <summary>
        /// Compares two device view identifiers, this is just a broader implementation of
        /// equals.
        /// </summary>
        /// <param name="id1">first id</param>
        /// <param name="id2">second id</param>
        /// <returns>true if two identifiers are the same</returns>
        public static bool operator ==(DeviceViewIdentifier id1, DeviceViewIdentifier id2)
        {
            // if they are the same object
            if (ReferenceEquals(id1, id2))
                return true;

            // if either id is null
            if (ReferenceEquals(id1, null))
                return false;
            // Reached only when the two are different objects and id1 is not null.
            if (ReferenceEquals(id2, null))
                return false;

            // if their system ids don't match
            if (id1.SystemId != id2.SystemId)
                return false;

            // their system ids are the same, 
            // lets see if there are viewbrowse names
            return id1.ViewBrowseName == id2.ViewBrowseName;
        }

        /// <summary>
        /// Not equals
        /// </summary>
        /// <param name="id1">first id to compare</param>
        /// <param name="id2">second</param>
        /// <returns>true if the id's are not the same</returns>
        public static bool operator !=(DeviceViewIdentifier id1, DeviceViewIdentifier id2)
        {
            // Defined through == so the two operators can never disagree.
            return !(id1 == id2);
        }

    }
}
