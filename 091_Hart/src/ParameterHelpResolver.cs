/*
 * Overrides the help resolver base so that the parameter help hook never yields a result, leaving
 * any help text to whatever the base does when this returns false.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;

public class ParameterHelpResolver : HelpResolver
{
    public ParameterHelpResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger)
        : base(eddService, attributeValueErrorHandlerLocator, logger)
    {
    }

    protected override bool GetParameterHelp(ReferenceIdentifierElement referenceIdentifierElement, EddAttributesSpecifier originalAttributesSpecifier, out AttributeResult attributeResult)
    {
        // The out value stays null, and false signals that no parameter help was found here.
        attributeResult = null;
        return false;
    }
}
