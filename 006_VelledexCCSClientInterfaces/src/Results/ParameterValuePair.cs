using Velledex.CCS.Common.Data.ValueData;
using System;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// Holds a ValueData and a SingleResult<IParameter> used when writing an Enum or String value that needs the Parameter<Enum|String>.LabelToValue
    /// to find the regsister value and write.
    /// </summary>
    public class ParameterValuePair
    {
        /// <summary>
        /// Value to write to device.
        /// </summary>
        public Value Value { get; private set; }

        /// <summary>
        /// Held privately and reached only through GetParameter, so the pairing with Value cannot
        /// change after construction.
        /// </summary>
        private readonly SingleResult<IParameter> _parameterResult;

        /// <summary>
        /// Constructor used to make a ParameterValuePair
        /// </summary>
        /// <param name="valueData">Value to write to device.</param>
        /// <param name="parameterSingleResult">Result from a SingleResult<IParameter></param>
        public ParameterValuePair(Value valueData, SingleResult<IParameter> parameterSingleResult)
        {
            // Both the value and the parameter result are required; a null in either throws before
            // anything is assigned.
            if (valueData == null)
                throw new ArgumentNullException("valueData", "valueData must be valid");
            if (parameterSingleResult == null)
                throw new ArgumentNullException("parameterSingleResult", "parameterSingleResult must be valid");

            // Value and parameter are assigned together, so a built pair always holds both.
            Value = valueData;
            _parameterResult = parameterSingleResult;
        }

        /// <summary>
        /// Returns the parameter object
        /// </summary>
        /// <returns>The parameter result supplied at construction.</returns>
        public SingleResult<IParameter> GetParameter()
        {
            // Returns the same instance given at construction, never null.
            return _parameterResult;
        }

    }
}
