/*
 * Wraps an identifier string with value semantics: the setter rejects any character from a static
 * invalid set, and equality and hashing both work on the stored string. Equals delegates to ==,
 * which settles reference identity and nulls before comparing text, so equal strings make
 * interchangeable dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Instances of this class encapsulate an identifier for the target/system
/// being communicated with.  This information may be akin to something like
/// an IP address or similar, or a slot # in an array of communication devices,
/// or something entirely different.
/// </summary>
namespace Velledex.CCS.Common.Data
{
    public class SystemId : IEquatable<SystemId>
    {
        /// <summary>
        /// Starts empty and the setter ignores null, so Sid is never null and GetHashCode can call
        /// it unguarded.
        /// </summary>
        private string _SystemId = string.Empty;

        private static readonly List<char> _InvalidChars;

        static SystemId()
        {
            _InvalidChars = new List<char> { '/' };
        }

        public static IEnumerable<char> InvalidCharacterSet
        {
            get
            {
                // Returns a copy so callers cannot alter the shared set.
                return _InvalidChars.ToList();
            }
        }

        public SystemId(string id)
        {
            Sid = id;
        }

        public string Sid
        {
            get
            {
                return _SystemId;
            }

            set
            {
                // A null assignment keeps the previous value without error.
                if (value == null)
                {
                    return;
                }
                // For example, "rack/2" throws here and the old value stays.
                if (value.ToArray().Any(a => _InvalidChars.Contains(a)))
                {
                    throw new InvalidOperationException($"SystemId input id contains invalid characters.  Check invalid character set: {new string(_InvalidChars.ToArray())}");
                }
                _SystemId = value;
            }
        }

        public bool Equals(SystemId systemId)
        {
            return this == systemId;
        }

        public override bool Equals(object other)
        {
            return Equals(other as SystemId);
        }

        public override int GetHashCode()
        {
            return Sid.GetHashCode();
        }

        public static bool operator == (SystemId systemId1, SystemId systemId2)
        {
            if (ReferenceEquals(systemId1, systemId2))
            {
                return true;
            }

            // Casting to object keeps this null test from recursing into this operator.
            if ((object)systemId1 == null || (object)systemId2 == null)
            {
                return false;
            }

            return systemId1.Sid == systemId2.Sid;
        }

        public static bool operator != (SystemId systemId1, SystemId systemId2)
        {
            return !(systemId1 == systemId2);
        }

        public override string ToString()
        {
            return Sid;
        }
    }
}
