/*
 * Resolves the ModelName attribute by joining the model name of the enclosing variable list to the
 * item's own model name, separated by a newline. CanResolve accepts ModelName whatever the
 * identifier. GetAttributes runs two EddService lookups in a fixed order, with the same context.
 * For a Variable, it first finds the first VariableList in the variable's access-key path and
 * reads that list's ModelName as a prefix. It then reads the item's own ModelName and appends it.
 * A failed lookup replaces the status, and the returned value is then null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using CommonStatusCodes = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;
using IDdAttributeAccessIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.IDdAttributeAccessIdentifier;

/// <summary>
/// Class CompoundKeyAttributeResolver, handles the ModelName of a variable, prefixed by the ModelName of its identifying variable list.
/// </summary>
public class CompoundKeyAttributeResolver : AttributeResolver
{
    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="CompoundKeyAttributeResolver"/> class.
    /// </summary>
    /// <param name="eddService">the EddService</param>
    /// <param name="attributeValueHandlingLocator">the attribute value handling locator</param>
    /// <param name="logger">the logger</param>
    public CompoundKeyAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueHandlingLocator, ILogger logger) : base(eddService, attributeValueHandlingLocator, logger)
    {
    }
    #endregion

    #region Overridden Members
    /// <inheritdoc />
    public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
    {
        // The identifier is not examined, so every ModelName request is accepted, whatever the
        // item type.
        return attributeName == AttributeNameEnum.ModelName;
    }

    /// <inheritdoc />
    public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
    {
        #region Local Variables
        Velledex.CCS.Common.Status.Status statusOfResolve;
        string valuesOfResolve;
        AttributeResult resultToReturn;

        List<ReferenceIdentifierElement> ridElementsOfIdVariablesPath;
        int expectedIndexOfIdentificationBasedOnPath;
        EddAttributesSpecifier idVariablesSpecifier;
        CompoundKey idVariablesKey;
        #endregion

        if (attributesSpecifier is null)
        {
            throw new ArgumentNullException(nameof(attributesSpecifier));
        }

        // Starts as a default status; later steps replace it only when a lookup fails or returns
        // nothing.
        statusOfResolve = new ConfigurationStatus();
        // Starts empty so that, without a list prefix, the result is just the item's own model
        // name.
        valuesOfResolve = "";

        // Only Variable items get a prefix; every other type goes straight to its own ModelName
        // lookup.
        if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Variable)
        {
            ridElementsOfIdVariablesPath = ((IdedValueItemReferenceIdentifier)attributesSpecifier.DdItemReferenceIdentifier).ValueAccessKey.KeyElements.ToList();
            // FindIndex returns the position of the first VariableList element, or -1 when the
            // path has none, which skips the prefix step.
            expectedIndexOfIdentificationBasedOnPath = ridElementsOfIdVariablesPath.FindIndex(x => x.ItemType == ItemTypeEnum.VariableList);
            if (expectedIndexOfIdentificationBasedOnPath != -1)
            {
                // For key elements [Block, VariableList, Variable], the index is 1, and
                // GetRange(0, 2) keeps [Block, VariableList] as the list's own key.
                idVariablesKey = new CompoundKey(ridElementsOfIdVariablesPath.GetRange(0, expectedIndexOfIdentificationBasedOnPath + 1));
                idVariablesSpecifier = new EddAttributesSpecifier(new ReferenceIdentifierBuilder().CreateSimpleRid(ItemTypeEnum.VariableList, idVariablesKey), new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.ModelName) }, context);

                // First throws if the service returns no ModelName result for the list.
                var resultOfIdVariableModelName = EddService.GetAttributes(idVariablesSpecifier).First(x => x.AttributeName == AttributeNameEnum.ModelName);

                if (resultOfIdVariableModelName.Status.IsSuccessful)
                {
                    // A null or empty list name adds no prefix and no newline, and is not treated
                    // as an error.
                    if (resultOfIdVariableModelName.Value != null && string.IsNullOrEmpty(resultOfIdVariableModelName.Value.ToString()) == false)
                    {
                        // For example, list name "Inputs" and variable name "Temp" end as
                        // "Inputs\nTemp".
                        valuesOfResolve = resultOfIdVariableModelName.Value.ToString() + "\n";
                    }
                }
                else
                {
                    // A failed list lookup skips the item's own lookup, because the next block
                    // runs only on success.
                    statusOfResolve = resultOfIdVariableModelName.Status;
                }
            }
        }

        if (statusOfResolve.IsSuccessful)
        {
            AttributeResult resultOfParentDeviceIdentifierId;
            var eddSpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.ModelName) }, context);
            // Single throws unless the service returns exactly one result.
            resultOfParentDeviceIdentifierId = EddService.GetAttributes(eddSpecifier).Single();

            if (resultOfParentDeviceIdentifierId.Status.IsSuccessful)
            {
                if (resultOfParentDeviceIdentifierId.Value != null)
                {
                    valuesOfResolve += resultOfParentDeviceIdentifierId.Value.ToString();
                }
                else
                {
                    // A successful lookup with a null own name is turned into an Unknown status.
                    statusOfResolve = new ConfigurationStatus(CommonStatusCodes.Unknown);
                }
            }
            else
            {
                statusOfResolve = resultOfParentDeviceIdentifierId.Status;
            }
        }

        if (statusOfResolve.IsSuccessful)
        {
            resultToReturn = new AttributeResult(statusOfResolve, valuesOfResolve, AttributeNameEnum.ModelName);
        }
        else
        {
            // Any failure discards the collected prefix and returns a null value with the failing
            // status.
            resultToReturn = new AttributeResult(statusOfResolve, null, AttributeNameEnum.ModelName);
        }

        return new List<AttributeResult> { resultToReturn };
    }
    #endregion
}
