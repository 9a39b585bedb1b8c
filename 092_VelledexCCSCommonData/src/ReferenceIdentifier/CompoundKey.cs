/*
 * Holds an ordered sequence of reference elements that addresses a value and compares two such
 * sequences. Plain equality needs the same length and equal elements at each position.
 * EqualsWithoutLastBit also treats keys as equal when they differ only in a trailing Bit element.
 * The hash XORs all element hashes, so keys with the same elements in a different order share a
 * hash but are not equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// The class, in an object of which the set identifiers in a possible format access the value fixed.
    /// </summary>
    /// <remarks>
    /// Item references can be of the following formats.
    /// * ITEMIDENT:                    0x115->0x0F51
    /// * item member ref :             0x115->0x0F51->0x0001
    /// * item bitenum ref:             0x115->0x0F51->0x0001
    /// * item member field:            0x115->0x0F51->0x0001->0x0067
    /// * item member field vector:     0x115->0x0F51->0x0001->0x0067->0x0001->0x0010
    /// * item member field vector bit: 0x115->0x0F51->0x0001->0x0067->0x0001->0x0010->0x0001
    /// * local var reference:          0x0F0002
    /// </remarks>
    public class CompoundKey : IEquatable<CompoundKey>
    {
        /// <summary>
        /// The parameterless constructor leaves this null; the other constructor stores the
        /// caller's list itself when it is already an IList, and otherwise a list copy of the
        /// sequence.
        /// </summary>
        public IEnumerable<ReferenceIdentifierElement> KeyElements { get; set; }

        public CompoundKey()
        {
        }

        public CompoundKey(IEnumerable<ReferenceIdentifierElement> keyElements)
        {
            if (keyElements == null)
            {
                throw new ArgumentNullException("keyElements");
            }

            var identifierElements = keyElements as IList<ReferenceIdentifierElement> ?? keyElements.ToList();
            KeyElements = identifierElements;
        }

        /// <summary>
        /// Element order matters: [A, B] and [B, A] have the same count but fail at position 0.
        /// </summary>
        public bool Equals(CompoundKey key2)
        {
            if (this == key2)
            {
                return true;
            }

            if (ReferenceEquals(key2, null))
            {
                return false;
            }

            if (Enumerable.Count(KeyElements) != Enumerable.Count(key2.KeyElements))
            {
                return false;
            }

            for (var i = 0; i < Enumerable.Count(KeyElements); i++)
            {
                if (!Enumerable.ElementAt(KeyElements, i).Equals(Enumerable.ElementAt(key2.KeyElements, i)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts may differ by at most one before the trailing Bit elements are removed. For
        /// example, [A, B, Bit 3] and [A, B] both become [A, B], so the result is true; [A, B, Bit
        /// 3] and [A, B, Bit 5] also match, while [A, B] and [A, C] do not.
        /// </summary>
        public bool EqualsWithoutLastBit(CompoundKey key2)
        {
            if (this == key2)
            {
                return true;
            }

            if (ReferenceEquals(key2, null))
            {
                return false;
            }

            if (Math.Abs(Enumerable.Count(KeyElements) - Enumerable.Count(key2.KeyElements)) > 1)
            {
                return false;
            }

            var keys1 = Enumerable.ToList(KeyElements);
            if (Enumerable.Last(keys1).ItemType == ItemTypeEnum.Bit)
            {
                keys1.RemoveAt(Enumerable.Count(keys1) - 1);
            }

            var keys2 = Enumerable.ToList(key2.KeyElements);
            if (Enumerable.Last(keys2).ItemType == ItemTypeEnum.Bit)
            {
                keys2.RemoveAt(Enumerable.Count(keys2) - 1);
            }

            if (Enumerable.Count(keys1) != Enumerable.Count(keys2))
            {
                return false;
            }

            for (var i = 0; i < Enumerable.Count(keys1); i++)
            {
                if (!Enumerable.ElementAt(keys1, i).Equals(Enumerable.ElementAt(keys2, i)))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Starts from 0, so an empty key hashes to 0. XOR ignores order, which stays
            // consistent with Equals because equal keys have equal elements at the same positions.
            return KeyElements.Aggregate(0, (current, e) => current ^ e.GetHashCode());
        }
    }
}
