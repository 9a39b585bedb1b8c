using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    /// <summary>
    /// Maps each supported numeric type to one shared operator instance; only float, double, int,
    /// long, uint and ulong are registered.
    /// </summary>
    public class ArithmeticOperatorFactory : IArithmeticOperatorFactory
    {
        private readonly Dictionary<Type, object> _operators = new Dictionary<Type, object>();

        private readonly ArithmeticOperator<float> _singleOperator = new SingleOperator();
        private readonly ArithmeticOperator<double> _doubleOperator = new DoubleOperator();
        private readonly ArithmeticOperator<int> _int32Operator = new Int32Operator();
        private readonly ArithmeticOperator<long> _int64Operator = new Int64Operator();
        private readonly ArithmeticOperator<uint> _uint32Operator = new UInt32Operator();
        private readonly ArithmeticOperator<ulong> _uint64Operator = new UInt64Operator();

        public ArithmeticOperatorFactory()
        {
            _operators.Add(typeof(float), _singleOperator);
            _operators.Add(typeof(double), _doubleOperator);
            _operators.Add(typeof(int), _int32Operator);
            _operators.Add(typeof(long), _int64Operator);
            _operators.Add(typeof(uint), _uint32Operator);
            _operators.Add(typeof(ulong), _uint64Operator);
        }

        public ArithmeticOperator<T> CreateArithmeticOperator<T>()
        {
            // An unregistered T, such as short or decimal, throws KeyNotFoundException from the
            // indexer rather than returning null.
            return _operators[typeof(T)] as ArithmeticOperator<T>;
        }
    }
}
