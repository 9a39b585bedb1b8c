/*
 * Identifies a configuration parameter by a string key. The parameterless constructor uses a new
 * GUID string as the key, so two instances made that way do not compare equal. Equality compares
 * only the keys, with ordinal string comparison, and ToFullString returns the key.
 */
using System;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// This identifier is used for relation with file of configuration parameter
    /// </summary>
    public class ConfigurationReferenceIdentifier : ReferenceIdentifier
    {
        public string AttributeAccessKey { get; private set; }

        public ConfigurationReferenceIdentifier()
        {
            this.AttributeAccessKey = Guid.NewGuid().ToString();
        }

        public ConfigurationReferenceIdentifier(string key)
        {
            this.AttributeAccessKey = key;
        }

        public override bool Equals(ReferenceIdentifier identifier2)
        {
            if (this == identifier2)
            {
                return true;
            }

            if (ReferenceEquals(identifier2, null))
            {
                return false;
            }

            if (!(identifier2 is ConfigurationReferenceIdentifier)) return false;

            var objRid2 = identifier2 as ConfigurationReferenceIdentifier;

            if (this.AttributeAccessKey == null)
            {
                // Two identifiers with null keys count as equal; a null key never equals a
                // non-null one.
                return objRid2.AttributeAccessKey == null;
            }

            return this.AttributeAccessKey.Equals(objRid2.AttributeAccessKey);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.AttributeAccessKey.GetHashCode();
        }

        public override string ToFullString()
        {
            return AttributeAccessKey;
        }
    }
}
