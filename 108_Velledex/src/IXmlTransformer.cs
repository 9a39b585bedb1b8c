using System.Xml.Linq;

/// <summary>
/// Contract that produces an XElement from a parameter context, with read info passed by reference.
/// </summary>
public interface IXmlTransformer
{
    XElement Transform(ParameterContext context, ref AttributeReadInfo readInfo);
}
