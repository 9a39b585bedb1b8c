/*
 * Groups a sequence of Value objects with a single VariableTypeEnum; after the parameterless
 * constructor, Values stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class TypedValues
    {
        public TypedValues()
        {
        }

        public TypedValues(VariableTypeEnum type, IEnumerable<Value> values)
        {
            ValueType = type;
            Values = values;
        }

        public IEnumerable<Value> Values { get; set; }
        public VariableTypeEnum ValueType { get; set; }
    }
}
