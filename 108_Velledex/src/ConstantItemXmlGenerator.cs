/*
 * Serializes a constant item's value through the injected serialization service and appends it,
 * wrapped in a new ConstantItem element, to dotNetElement; the other parameters are not used.
 */
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System.Xml.Linq;

public class ConstantItemXmlGenerator : IElementWriter
{
  private readonly IDataSerializationService _dataSerializationService;

  public ConstantItemXmlGenerator(IDataSerializationService dataSerializationService)
  {
    _dataSerializationService = dataSerializationService;
  }

  public void WriteElement(XElement appSpecificItem, XElement dotNetElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
  {
    // The cast throws InvalidCastException for any other item type, so this writer only works for
    // references holding a ConstantItem.
    ConstantItem constantItem = (ConstantItem)reference.DdItem;

    XElement constantItemElement = new XElement("ConstantItem");
    constantItemElement.Add(_dataSerializationService.Serialize(constantItem.Value));
    dotNetElement.Add(constantItemElement);
  }
}
