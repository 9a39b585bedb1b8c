using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// EventArgs
	/// </summary>
	public class EventArgs<T> : System.EventArgs
	{
		#region Fields

		/// <summary>
		/// Backing for Value
		/// </summary>
		readonly T _value;

		#endregion

		/// <summary>
		/// Gets the Value property
		/// </summary>
		public T Value { get { return _value; } }

		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		public EventArgs(T value)
		{
			// The value is set once here and exposed read-only; a reference type can still be
			// changed through Value.
			_value = value;
		}

		#endregion

	}
}
