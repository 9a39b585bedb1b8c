/// <summary>
/// Gives the arithmetic operator for a numeric type.
/// </summary>
public interface IArithmeticOperatorFactory
{
    /// <summary>
    /// Gets the operator for values of type <typeparamref name="T"/>.
    /// </summary>
    IArithmeticOperator<T> CreateArithmeticOperator<T>();
}
