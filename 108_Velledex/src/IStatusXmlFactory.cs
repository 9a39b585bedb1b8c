/*
 * Contract with three XElement-returning operations: two take a name and a Status (one also takes
 * an element), and one takes nothing.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Status;

public interface IStatusXmlFactory
{
    XElement AddStatus(XElement element, string name, Status status);
    XElement CreateStatusElement(string name, Status status);
    XElement CreateEmptyElement();
}
