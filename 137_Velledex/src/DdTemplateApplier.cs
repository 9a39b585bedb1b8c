/*
 * Applies a DD template's default values to the edit workspace. ApplyDdTemplate opens a call
 * context on the edit workspace and asks ReadTemplateValidity whether the template's Validity
 * attribute is true. If it is, each default pair from the EDD service is written as an unscaled
 * value; otherwise an invalid-template status is returned. The call context is destroyed in the
 * finally block on every path, including exceptions from reading validity or setting values.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class DdTemplateApplier : IDdTemplateApplier
{
    private readonly IEddService eddService;
    private readonly IWorkspaceDirector workspaceDirector;
    private readonly IAttributeResolverLocator attributeResolverLocator;

    public DdTemplateApplier(IEddService eddService, IWorkspaceDirector workspaceDirector,
        IAttributeResolverLocator attributeResolverLocator)
    {
        this.eddService = eddService;
        this.workspaceDirector = workspaceDirector;
        this.attributeResolverLocator = attributeResolverLocator;
    }

    public ApplyDdTemplateResult ApplyDdTemplate(ApplyDdTemplateSpecifier specifier)
    {
        var workspaceHandle = this.workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit);

        var workspace = this.workspaceDirector.GetWorkspace(workspaceHandle);

        var callContext = this.workspaceDirector.CallContextManager.CreateCallContext(
            workspace, specifier.Context, "applying dd template");

        // A valid template returns Success with the info flag set; an invalid one returns
        // InvalidDdTemplateValue with the flag left false.
        var status = StatusCodes.ConfigurationStatusCode.Success;
        var isStatusInfo = false;
        try
        {
            if (this.ReadTemplateValidity(specifier, callContext))
            {
                isStatusInfo = true;

                // Defaults are enumerated and written one at a time, so values written before a
                // failure are not undone here.
                using (var defaults = this.eddService.GetDdTemplateDefaults(specifier.ReferenceIdentifier,
                    callContext).GetEnumerator())
                {
                    while (defaults.MoveNext())
                    {
                        var pair = defaults.Current;
                        // The cast throws InvalidCastException if a pair's identifier is not a
                        // DdItemReferenceIdentifier.
                        var value = new SetValueSpecifier((DdItemReferenceIdentifier)pair.ReferenceIdentifier, pair.Value,
                            workspaceHandle, specifier.Context);
                        this.workspaceDirector.SetUnscaledValue(value, callContext);
                    }
                }
            }
            else
                status = StatusCodes.ConfigurationStatusCode.InvalidDdTemplateValue;

            return new ApplyDdTemplateResult(new Status(status, StatusType.Status, isStatusInfo));
        }
        finally
        {
            this.workspaceDirector.CallContextManager.DestroyCallContext(callContext.CallHandle,
                "dd template applied");
        }
    }

    /// <summary>
    /// Requests only the Validity attribute from the first resolver the locator returns. It throws
    /// StatusException when no resolver exists or the read is unsuccessful, and otherwise unboxes
    /// the value as bool.
    /// </summary>
    public bool ReadTemplateValidity(ApplyDdTemplateSpecifier specifier, CallHandleContext callContext)
    {
        var attributes = new List<AttributeSpecifier>
        {
            new AttributeSpecifier(AttributeNameEnum.Validity)
        };

        var attributeSpecifier = new EddAttributesSpecifier(specifier.ReferenceIdentifier, attributes, callContext);
        var attributeResolverContainer =
            this.attributeResolverLocator.GetAttributeResolvers(attributeSpecifier).FirstOrDefault();

        if (attributeResolverContainer == null)
            throw new StatusException(
                new Status(StatusCodes.ConfigurationStatusCode.AttributeResolverNotAvailable, StatusType.Status,
                    false), "Resolver not available for Validity of DD Template.");

        // First() throws if the resolver yields no result for the single requested attribute.
        var attributeResult =
            attributeResolverContainer.AttributeResolver.GetAttributes(attributeSpecifier, callContext).First();

        if (!attributeResult.Status.IsSuccessful)
        {
            throw new StatusException(attributeResult.Status, "Error reading Validity of DD Template.");
        }
        return (bool) attributeResult.Value;
    }
}
