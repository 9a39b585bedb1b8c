/*
 * Declares one operation that reads an ActionTypeEnum value from an XML element.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Actions;

public interface IActionTypeReader
{
    ActionTypeEnum ReadActionType(XElement element);
}
