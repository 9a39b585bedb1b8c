/*
 * Wraps a parameter definition's value, serialized by the injected service, in a ConstantItem
 * element and appends it to the parameter's value element, under the state key Text.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Data.Serialization.Interfaces;

public class ConstantItemWriter : IStateWriter
{
	private readonly IDataSerializationService m_DataSerializationService;
	#region Class or Structure

	public ConstantItemWriter(IDataSerializationService dataSerializationService)
	{
		m_DataSerializationService = dataSerializationService;
	}
	#endregion
	#region Method Members

	public string GetStateKey()
	{
		return "Text";
	}

	public void WriteState(ParameterArguments arguments, ref AttributeReadInfo readInfo)
	{
		XElement constantItem = new XElement("ConstantItem");
		constantItem.Add(m_DataSerializationService.Serialize(arguments.GetDefinition().Value));
		// XElement.Add appends, so repeated calls leave several sibling ConstantItem elements
		// rather than replacing one.
		arguments.GetValueElement().Add(constantItem);
	}
	#endregion
}
