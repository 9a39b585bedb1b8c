/*
 * Holds a unit text and whether it is the default; both are fixed at construction and cannot be
 * changed afterwards.
 */
using System;

namespace Velledex.CCS.Common.Data.Units
{
    public class ArithmeticUnits
    {
        public bool IsDefault { get; private set; }
        public string Value { get; private set; }

        public ArithmeticUnits(bool isDefault, string value)
        {
            // An empty string is accepted; only null is rejected.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Value = value;
            IsDefault = isDefault;
        }
    }
}
