/*
 * Describes a response code: a numeric value, its category, and a description and help text.
 * Equality and hashing use only Value and Type, so codes that differ only in Description or Help
 * compare equal and share a hash.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
    {
    public class CommandResponseCode
        {
        public ushort Value { get; private set; }

        public ResponseCodeType Type { get; private set; }

        public string Description { get; private set; }

        public string Help { get; private set; }

        public CommandResponseCode(ushort value, ResponseCodeType type, string description, string help)
            {
            this.Value = value;
            this.Type = type;
            this.Description = description;
            this.Help = help;
            }

        public override bool Equals(object obj)
            {
            // A null argument fails this type test, so a code never equals null.
            if (!(obj is CommandResponseCode))
                {
                return false;
                }

            var other = obj as CommandResponseCode;

            if (this.Value != other.Value)
                {
                return false;
                }

            return this.Type == other.Type;
            }

        public override int GetHashCode()
            {
            // For example, Value 5 with a Type whose numeric value is 1 hashes to 5 XOR 1 = 4.
            return Convert.ToInt32(this.Value) ^ Convert.ToInt32(this.Type);
            }
        }
    }
