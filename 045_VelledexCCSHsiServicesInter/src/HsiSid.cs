using System;

namespace Velledex.CCS.HsiServices.Interfaces
{
    /// <summary>
    /// Structure For HSI SID. 
    /// </summary>
    public class HsiSid : IEquatable<HsiSid>
    {
        private string m_Sid;

        /// <summary>
        /// Construct HSI SID
        /// </summary>
        /// <param name="id">HSI SID</param>
        public HsiSid(string id)
        {
            Sid = id;
        }

        /// <summary>
        /// HSI SID
        /// </summary>
        public string Sid
        {
            get => m_Sid;
            // Sid can change after construction, so a SID used as a dictionary key or in a set
            // must not be modified, or its hash no longer matches its bucket.
            set => m_Sid = value;
        }


        /// <summary>
        /// Indicates whether the current HsiSid structure is equal
        /// to another HsiSid structure or object.
        /// </summary>
        /// <param name="hsiSid">HSI SID is a object.</param>
        /// <returns>True if the HSI SID is equal to the current HsiSid object; false otherwise</returns>
        public bool Equals(HsiSid hsiSid)
        {
            return this == hsiSid;
        }

        /// <summary>
        /// Overriden Equals method. Determines whether our HSI SID Structure is equal to another object
        /// </summary>
        /// <param name="other">Another object</param>
        /// <returns>True if the HsiSid structure is equal to another object; false otherwise</returns>
        public override bool Equals(object other)
        {
            return Equals(other as HsiSid);
        }

        /// <summary>
        /// Override GetHashCode method, call string.GetHashCode method directly
        /// </summary>
        /// <returns>HSI SID hashcode</returns>
        public override int GetHashCode()
        {
            // Throws NullReferenceException when Sid is null, even though equality accepts null
            // Sid values.
            return Sid.GetHashCode();
        }

        /// <summary>
        /// Overload "==" operator
        /// </summary>
        /// <param name="hsiSid1">HSI SID 1</param>
        /// <param name="hsiSid2">HSI SID 2</param>
        /// <returns>True if the first object is equal to the second one; false otherwise</returns>
        public static bool operator ==(HsiSid hsiSid1, HsiSid hsiSid2)
        {
            // Two null references count as equal, and a null never equals a non-null SID.
            if (hsiSid1 is null) return hsiSid2 is null;
            if (hsiSid2 is null) return false;

            // Ordinal string comparison, so SIDs differing only in case are distinct; two SIDs
            // whose Sid strings are both null are equal.
            return hsiSid1.Sid == hsiSid2.Sid;
        }

        /// <summary>
        /// Overload "!=" operator
        /// </summary>
        /// <param name="hsiSid1">HSI SID 1</param>
        /// <param name="hsiSid2">HSI SID 2</param>
        /// <returns>True if the first object is not equal to the second one; false otherwise</returns>
        public static bool operator !=(HsiSid hsiSid1, HsiSid hsiSid2)
        {
            return !(hsiSid1 == hsiSid2);
        }

        /// <summary>
        /// Override ToString method, just return HSI SID
        /// </summary>
        /// <returns>HSI SID</returns>
        public override string ToString()
        {
            return Sid;
        }
    }
}
