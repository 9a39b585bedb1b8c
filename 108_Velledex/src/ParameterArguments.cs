/*
 * Bundles the inputs of one parameter write: the parameter definition element, the element that
 * output is appended to, the configuration node and the call context. All four are set once in the
 * constructor, and the setters are private, so callers can only read them afterwards.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;

public class ParameterArguments
{
    private XElement definition;
    /// <summary>
    /// Output target: ParameterXmlBuilder.WriteState adds the built Parameter element here, or an
    /// error status when building fails.
    /// </summary>
    private XElement valueElement;
    private ConfigurationNode3 node;
    private CallContext callContext;

    public XElement GetDefinition()
    {
        return definition;
    }

    private void SetDefinition(XElement value)
    {
        definition = value;
    }

    public XElement GetValueElement()
    {
        return valueElement;
    }

    private void SetValueElement(XElement value)
    {
        valueElement = value;
    }

    public ConfigurationNode3 GetNode()
    {
        return node;
    }

    private void SetNode(ConfigurationNode3 value)
    {
        node = value;
    }

    public CallContext GetCallContext()
    {
        return callContext;
    }

    private void SetCallContext(CallContext value)
    {
        callContext = value;
    }

    public ParameterArguments(XElement definition, XElement valueElement, ConfigurationNode3 node, CallContext callContext)
    {
        SetDefinition(definition);
        SetValueElement(valueElement);
        SetNode(node);
        SetCallContext(callContext);
    }
}
