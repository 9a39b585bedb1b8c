/*
 * Pairs a value with an IsDefined flag; both are set once and neither is checked against the
 * other.
 */
namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
	public class ReferenceAttribute<T>
	{
		public T Value
		{
			get;
			private set;
		}

		public bool IsDefined
		{
			get;
			private set;
		}

		public ReferenceAttribute(T value, bool isDefined)
		{
			Value = value;
			IsDefined = isDefined;
		}
	}
}
