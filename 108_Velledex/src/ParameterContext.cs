/*
 * Carries the element, node and call context that the attribute reads in ParameterXmlBuilder need,
 * leaving out any output element. The values are fixed at construction because the setters are
 * private.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;

public class ParameterContext
{
    private XElement element;
    private ConfigurationNode3 node;
    private CallContext callContext;

    public XElement GetElement()
    {
        return element;
    }

    private void SetElement(XElement value)
    {
        element = value;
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

    public ParameterContext(XElement element, ConfigurationNode3 node, CallContext callContext)
    {
        SetElement(element);
        SetNode(node);
        SetCallContext(callContext);
    }

    /// <summary>
    /// Copies from ParameterArguments, taking its definition element as Element and dropping its
    /// value element, so nothing built from this context can write output.
    /// </summary>
    public ParameterContext(ParameterArguments arguments)
    {
        SetElement(arguments.GetDefinition());
        SetNode(arguments.GetNode());
        SetCallContext(arguments.GetCallContext());
    }
}
