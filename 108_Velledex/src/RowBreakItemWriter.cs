/*
 * Writes state under the RowBreak key by appending an empty RowBreak element to the parameter's
 * value element.
 */
using System.Xml.Linq;

public class RowBreakItemWriter : IStateWriter
{
	#region Method Members

	public string GetStateKey()
	{
		return "RowBreak";
	}

	public void WriteState(ParameterArguments arguments, ref AttributeReadInfo readInfo)
	{
		arguments.GetValueElement().Add(new XElement("RowBreak"));
	}
	#endregion
}
