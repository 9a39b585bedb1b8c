/*
 * Turns single waveform property values into named XML elements, with one class per property. Each
 * class returns a string key from GetKey and itself from GetConverter, so a caller holding
 * INamedProvider instances can find a converter by key and call Convert to get the element. Most
 * classes write the value's ToString text as the element content. MaximumValueNode,
 * MinimumValueNode, UnitsNode, XIncrementNode and XInitialNode instead nest whatever the injected
 * IDataSerializationService returns. No class keeps state beyond that injected service, so one
 * instance can serve repeated conversions.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Data.Serialization.Interfaces;

public class HeightNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object heightValue)
    {
        // Setting Value replaces the element content with one text node, so reserved XML
        // characters in the text are escaped on output rather than read as markup. A null
        // heightValue throws NullReferenceException from ToString before any element is built.
        return new XElement("Height") { Value = heightValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    /// <summary>
    /// The key is the same literal as the element name in Convert. Changing one without the other
    /// leaves the key no longer matching the element it produces.
    /// </summary>
    public string GetKey() => "Height";
    /// <summary>
    /// The provider and the converter are the same object, so a lookup creates no separate
    /// converter instance.
    /// </summary>
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class HelpNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object helpValue)
    {
        // The text comes from the value's own ToString, so an object without an override writes
        // its full type name, e.g. "System.Object" for a plain object.
        return new XElement("Help") { Value = helpValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Help";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class ItemIdNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object itemIdValue)
    {
        // The value is written as given, so an empty string yields an element with no text,
        // serialized as <ItemId></ItemId>.
        return new XElement("ItemId") { Value = itemIdValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "ItemId";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class LabelNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object labelValue)
    {
        return new XElement("Label") { Value = labelValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Label";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class LengthNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object lengthValue)
    {
        // For numeric values ToString uses the current culture, so 2.5 becomes "2,5" under a
        // culture whose decimal separator is a comma.
        return new XElement("Length") { Value = lengthValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Length";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class LineColorNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object lineColorValue)
    {
        // If the value is an enum, ToString writes the member name rather than its underlying
        // number.
        return new XElement("LineColor") { Value = lineColorValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "LineColor";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class LineTypeNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object lineTypeValue)
    {
        return new XElement("LineType") { Value = lineTypeValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "LineType";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class MaximumValueNode : IXmlConverter, INamedProvider
{
    /// <summary>
    /// Supplies the child content for the element; Convert is the only member that reads it.
    /// </summary>
    private readonly IDataSerializationService _dataSerializationService;

    /// <summary>
    /// The service is stored as given. A null service only shows up as an exception when Convert
    /// calls Serialize.
    /// </summary>
    public MaximumValueNode(IDataSerializationService dataSerializationService)
    {
        _dataSerializationService = dataSerializationService;
    }

    #region IXmlConverter Implementation

    public XElement Convert(object maxValue)
    {
        var element = new XElement("MaximumValue");
        // Add places the serializer's result inside MaximumValue as child content rather than as
        // ToString text. If Serialize returns null, Add ignores it and the element stays empty,
        // e.g. <MaximumValue />.
        element.Add(_dataSerializationService.Serialize(maxValue));
        return element;
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "MaximumValue";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class MinimumValueNode : IXmlConverter, INamedProvider
{
    private readonly IDataSerializationService _dataSerializationService;

    public MinimumValueNode(IDataSerializationService dataSerializationService)
    {
        _dataSerializationService = dataSerializationService;
    }

    #region IXmlConverter Implementation

    public XElement Convert(object minValue)
    {
        var element = new XElement("MinimumValue");
        // This is the same nesting as in MaximumValueNode, so a structured minimum keeps its own
        // markup instead of being flattened to a single string.
        element.Add(_dataSerializationService.Serialize(minValue));
        return element;
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "MinimumValue";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class NumberOfPointsNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object numberOfPoints)
    {
        // The count is written as text with no range check, so zero or a negative number passes
        // through unchanged.
        return new XElement("NumberOfPoints") { Value = numberOfPoints.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "NumberOfPoints";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class OrientationNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object orientationValue)
    {
        return new XElement("Orientation") { Value = orientationValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Orientation";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class ScalingNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object scalingValue)
    {
        return new XElement("Scaling") { Value = scalingValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Scaling";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class UnitsNode : IXmlConverter, INamedProvider
{
    private readonly IDataSerializationService _dataSerializationService;

    public UnitsNode(IDataSerializationService dataSerializationService)
    {
        _dataSerializationService = dataSerializationService;
    }

    #region IXmlConverter Implementation

    public XElement Convert(object units)
    {
        var element = new XElement("Units");
        // Units go through the serializer, so their form inside the element follows that service's
        // output rather than ToString.
        element.Add(_dataSerializationService.Serialize(units));
        return element;
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Units";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class ValidityNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object validityValue)
    {
        // A bool value writes "True" or "False" with a capital first letter, because that is what
        // Boolean.ToString returns.
        return new XElement("Validity") { Value = validityValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Validity";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class VisibilityNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object visibilityValue)
    {
        // This follows the same text pattern as ValidityNode. A null visibilityValue fails here
        // before the element exists.
        return new XElement("Visibility") { Value = visibilityValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Visibility";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class WaveFormTypeNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object waveFormTypeValue)
    {
        // The element holds only the type's text form, and nothing checks it against a set of
        // known waveform types.
        return new XElement("WaveFormType") { Value = waveFormTypeValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "WaveFormType";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class WidthNode : IXmlConverter, INamedProvider
{
    #region IXmlConverter Implementation

    public XElement Convert(object widthValue)
    {
        // Width is stored as plain text like Height, so both follow the same culture-dependent
        // number formatting.
        return new XElement("Width") { Value = widthValue.ToString() };
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "Width";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class XIncrementNode : IXmlConverter, INamedProvider
{
    private readonly IDataSerializationService _dataSerializationService;

    public XIncrementNode(IDataSerializationService dataSerializationService)
    {
        _dataSerializationService = dataSerializationService;
    }

    #region IXmlConverter Implementation

    public XElement Convert(object value)
    {
        var element = new XElement("XIncrement");
        // The increment is nested through the serializer, as in MaximumValueNode, so an increment
        // of 0.1 appears however Serialize renders it, not as ToString text.
        element.Add(_dataSerializationService.Serialize(value));
        return element;
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    public string GetKey() => "XIncrement";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}

public class XInitialNode : IXmlConverter, INamedProvider
{
    private readonly IDataSerializationService _dataSerializationService;

    public XInitialNode(IDataSerializationService dataSerializationService)
    {
        _dataSerializationService = dataSerializationService;
    }

    #region IXmlConverter Implementation

    public XElement Convert(object value)
    {
        var element = new XElement("XInitial");
        // The initial value takes the same serializer path as XIncrementNode, so the starting
        // value and the step are formatted consistently.
        element.Add(_dataSerializationService.Serialize(value));
        return element;
    }

    #endregion IXmlConverter Implementation

    #region INamedProvider Implementation

    /// <summary>
    /// The key matches the XInitial element name, like every other GetKey here.
    /// </summary>
    public string GetKey() => "XInitial";
    public IXmlConverter GetConverter() => this;

    #endregion INamedProvider Implementation
}
