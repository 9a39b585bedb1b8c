using System;

/// <summary>
/// Class responsible to handle <see cref="float"/> data type conversions
/// and comparisons.</summary>
public class FloatComparison : IArithmeticOperator<float>
{
	#region Constructors

	/// <summary>
	/// Default constructor</summary>
	public FloatComparison()
	{
		// Zero is float.MaxValue, not 0, so any real difference is smaller than it and can replace
		// it as a running best.
		this.Zero = float.MaxValue;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Returns the absolute difference of two <see cref="float"/> values.</summary>
	/// <param name="x">First value to be compared</param>
	/// <param name="y">Second value to be compared</param>
	/// <returns><see cref="float"/> number</returns>
	public float Add(float x, float y)
	{
		// The result is never negative; x and y can be swapped without changing it, for example
		// Add(2, 5) and Add(5, 2) both give 3.
		return Math.Abs(x - y);
	}

	/// <summary>
	/// Converts the value in the cache format to its <see cref="float"/> format.</summary>
	/// <param name="value">Value in cache format.</param>
	/// <returns><see cref="float"/> number</returns>
	public float Convert(object value)
	{
		// Accepts any IConvertible cache value; a string is parsed with the current culture.
		return System.Convert.ToSingle(value);
	}

	/// <summary>
	/// Checks which is nearest of the two values to the target value and returns it.</summary>
	/// <param name="x">Number to evaluate the nearest value</param>
	/// <param name="y">Number to evaluate the nearest value</param>
	/// <param name="z">Number to evaluate the nearest value</param>
	/// <returns><see cref="float"/> number</returns>
	public float Clamp(float x, float y, float z)
	{
		// On a tie y is kept, so with x = 5, y = 4 and z = 6 the result is 4.
		if (Math.Abs(x - this.Convert(y)) <= Math.Abs(x - this.Convert(z)))
		{
			return y;
		}

		return z;
	}

	#endregion

	#region Derived methods

	/// <summary>
	/// Checks if the first number is greater than or equal to the second number and
	/// lower than or equal to the third number.</summary>
	/// <param name="x">Number to be checked if is in range</param>
	/// <param name="y">Number to check the range</param>
	/// <param name="z">Number to check the range</param>
	/// <returns>Boolean value</returns>
	public bool IsBetween(float x, float y, float z)
	{
		// Both bounds are inclusive; if y is greater than z the result is always false, and a NaN
		// in any argument also gives false.
		return x >= y && x <= z;
	}

	/// <summary>
	/// Checks if the first number is lower than the second number.</summary>
	/// <param name="x">First number</param>
	/// <param name="y">Second number</param>
	/// <returns>Boolean value</returns>
	public bool IsGreater(float x, float y)
	{
		// Despite the name, true means x is strictly lower than y.
		return x < y;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets the value set at construction.</summary>
	public float Zero { get; private set; }

	#endregion
}
