/*
 * Maps six numeric types (float, double, int, long, uint and ulong) to operator instances that are
 * created once with the factory and stored in one dictionary. CreateArithmeticOperator looks up
 * typeof(T) in that dictionary, so every call for the same T returns the same shared instance.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class ArithmeticOperatorFactory : IArithmeticOperatorFactory
    {
        private readonly Dictionary<Type, object> _operators = new Dictionary<Type, object>();

        private readonly IArithmeticOperator<float> _singleOperator = new FloatComparison();
        private readonly IArithmeticOperator<double> _doubleOperator = new BoundedValue();
        private readonly IArithmeticOperator<int> _int32Operator = new IntegerRange();
        private readonly IArithmeticOperator<long> _int64Operator = new LongRange();
        private readonly IArithmeticOperator<uint> _uint32Operator = new UIntBound();
        private readonly IArithmeticOperator<ulong> _uint64Operator = new ULongBound();

        public ArithmeticOperatorFactory()
        {
            _operators.Add(typeof(float), _singleOperator);
            _operators.Add(typeof(double), _doubleOperator);
            _operators.Add(typeof(int), _int32Operator);
            _operators.Add(typeof(long), _int64Operator);
            _operators.Add(typeof(uint), _uint32Operator);
            _operators.Add(typeof(ulong), _uint64Operator);
        }

        public IArithmeticOperator<T> CreateArithmeticOperator<T>()
        {
            // A T that was never registered, such as short or decimal, makes the dictionary
            // indexer throw KeyNotFoundException. For the six registered types the cast succeeds,
            // because each value was stored under its own element type.
            return _operators[typeof(T)] as IArithmeticOperator<T>;
        }
    }
}
