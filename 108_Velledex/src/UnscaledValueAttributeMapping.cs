/*
 * Narrows the inherited value provider to a single "UnscaledValue" attribute and switches on the
 * base class's IsUnscaled flag.
 */
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Framework.Core;

public class UnscaledValueAttributeMapping : ValueAttributeProvider3
{
    #region Construction

    public UnscaledValueAttributeMapping(
        IPublishHandlerFactory publisherFactory,
        Velledex.CCS.Common.Logging.Interfaces.ILogger logger) :
        base(publisherFactory, logger)
    {
        this.AttributeNames = new List<string> { "UnscaledValue" };
        this.IsUnscaled = true;
    }

    #endregion
}
