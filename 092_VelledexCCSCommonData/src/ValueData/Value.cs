using System;
using System.Linq;

namespace Velledex.CCS.Common.Data.ValueData
{
    /// <summary>
    /// Value and quality and timestamp
    /// </summary>
    public class Value
    {
        public object Data { get; set; }
        public DataQuality Quality { get; set; }
        public Timestamp Timestamp { get; set; }

        public Value()
        {
            // empty
        }

        public Value(object data, Timestamp timestamp, DataQuality quality)
        {
            Data = data;
            Quality = quality;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Quality is left null, so Equals on this value returns false unless Data matches by
        /// reference.
        /// </summary>
        public Value(object data, Timestamp timestamp) :
            this(data, timestamp, null)
        {
            // empty
        }

        /// <summary>
        /// Copies timestamp and quality from value and replaces only the data, so value must not be
        /// null.
        /// </summary>
        public Value(Value value, object data) :
            this(data, value.Timestamp, value.Quality)
        {
            // empty
        }

        /// <summary>
        /// Default equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Value other = obj as Value;
            if (other == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // Reference comparison. Both Data null or the same instance gives true without
            // comparing Quality. Boxed numbers of equal value fall through to the type and text
            // checks.
            if (this.Data == other.Data)
            {
                return true;
            }

            if (this.Data == null)
            {
                return false;
            }

            if (other.Data == null)
            {
                return false;
            }

            if (this.Data.GetType() != other.Data.GetType())
            {
                return false;
            }

            // Data counts as equal when it has the same runtime type and the same ToString text,
            // or for byte arrays the same contents. Timestamp never takes part in equality.
            if (this.Data is byte[]
                ? !((byte[])this.Data).SequenceEqual((byte[])other.Data)
                : this.Data.ToString() != other.Data.ToString())
            {
                return false;
            }

            if (ReferenceEquals(this.Quality, other.Quality))
            {
                return true;
            }

            if (Quality == null)
            {
                return false;
            }

            return Quality.Equals(other.Quality);
        }// eof method

        /// <summary>
        /// Default GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes only the Data text, since Equals may ignore Quality and always ignores Timestamp.
            if (this.Data == null)
            {
                if (Quality == null)
                {
                    return 0;
                }

                return 0;
            }

            if (Quality == null)
            {
                return this.Data.ToString().GetHashCode();
            }

            return this.Data.ToString().GetHashCode();
        }// eof method
    }//eof class
}// eof namespace
