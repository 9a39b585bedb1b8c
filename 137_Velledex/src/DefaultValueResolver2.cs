/*
 * Resolves a default value for a device item by trying several sources in a fixed order and
 * returning the first non-null result. The external resolver goes first, given the member name,
 * type and size from the EDD service and a parent id taken from the item's key. Then come the
 * system file reader for the stored system id, the host reader, the list-count provider and the
 * fallback fetcher. A StatusException from any step skips straight to the fallback, and a null
 * after everything becomes a StatusException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class DefaultValueResolver2 : IDefaultValueResolver
{
    private readonly SystemId systemId;
    private readonly IDefaultValueReader hostDefaultValueResolver;
    private readonly IDefaultValueFetcher fallbackDefaultValueResolver;
    private readonly ISystemDefaultValueReader fileDefaultValueResolver;
    private readonly IExternalDefaultValueResolver externalDefaultValueResolver;
    private readonly IReferenceListProvider listCountVariableDefaultValueResolver;
    private readonly IEddService eddService;

    /// <summary>
    /// Each of the six collaborators is required and rejected with ArgumentNullException when null;
    /// systemId is stored without a check.
    /// </summary>
    public DefaultValueResolver2(SystemId systemId, IDefaultValueReader hostDefaultValueResolver, IDefaultValueFetcher fallbackDefaultValueResolver, ISystemDefaultValueReader fileDefaultValueResolver, IExternalDefaultValueResolver externalDefaultValueResolver, IReferenceListProvider listCountVariableDefaultValueResolver, IEddService eddService)
    {
        if (hostDefaultValueResolver == null)
        {
            throw new ArgumentNullException(nameof(hostDefaultValueResolver));
        }

        if (fallbackDefaultValueResolver == null)
        {
            throw new ArgumentNullException(nameof(fallbackDefaultValueResolver));
        }

        if (fileDefaultValueResolver == null)
        {
            throw new ArgumentNullException(nameof(fileDefaultValueResolver));
        }

        if (externalDefaultValueResolver == null)
        {
            throw new ArgumentNullException(nameof(externalDefaultValueResolver));
        }

        if (listCountVariableDefaultValueResolver == null)
        {
            throw new ArgumentNullException(nameof(listCountVariableDefaultValueResolver));
        }

        if (eddService == null)
        {
            throw new ArgumentNullException(nameof(eddService));
        }

        this.systemId = systemId;
        this.hostDefaultValueResolver = hostDefaultValueResolver;
        this.fallbackDefaultValueResolver = fallbackDefaultValueResolver;
        this.fileDefaultValueResolver = fileDefaultValueResolver;
        this.externalDefaultValueResolver = externalDefaultValueResolver;
        this.listCountVariableDefaultValueResolver = listCountVariableDefaultValueResolver;
        this.eddService = eddService;
    }

    public DefaultValue GetDefaultValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        if (idedValueItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
        }

        DefaultValue result = null;

        // An earlier source wins even when a later one could also answer, so reordering these
        // calls changes which default is returned.
        try
        {
            result = this.GetDefaultValueInternal(idedValueItemReferenceIdentifier, context);

            if (result == null)
            {
                result = this.fileDefaultValueResolver.ReadSystemDefaultValue(this.systemId, idedValueItemReferenceIdentifier, context);
            }

            if (result == null)
            {
                result = this.hostDefaultValueResolver.ReadDefaultValue(idedValueItemReferenceIdentifier, context);
            }

            if (result == null)
            {
                result = this.listCountVariableDefaultValueResolver.GetDefaultValue(idedValueItemReferenceIdentifier, context);
            }

            if (result == null)
            {
                result = this.fallbackDefaultValueResolver.FetchDefaultValue(idedValueItemReferenceIdentifier, context);
            }
        }
        catch (StatusException ex)
        {
            result = this.fallbackDefaultValueResolver.FetchDefaultValue(idedValueItemReferenceIdentifier, context);
        }

        // Reached when every source returned null, so callers never receive a null result.
        if (result == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Initializationfailure), $"Null received when geting host default value for {idedValueItemReferenceIdentifier}");
        }

        return result;
    }

    private DefaultValue GetDefaultValueInternal(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        // Stays 0 unless the parameter element is a member, a complex-item member or a list.
        uint parentId = 0;
        List<ReferenceIdentifierElement> keyElements = idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements.ToList();
        int parameterElementIndex = 0;

        // A key that starts with a Collection element has its parameter element two positions
        // later, so the index moves from 0 to 2.
        if (keyElements[0].ItemType == ItemTypeEnum.Collection)
        {
            parameterElementIndex = 2;
        }
        ReferenceIdentifierElement firstElement = keyElements[parameterElementIndex];

        // For these kinds the parent's id sits two elements after the parameter element. Example:
        // keys [Collection, a, Member, b, p] give parameterElementIndex 2 and parentId from
        // keyElements[4]. Keys [List, a, p] give parentId from keyElements[2]. A key shorter than
        // the index used throws ArgumentOutOfRangeException, which the caller's StatusException
        // handler does not catch.
        if (firstElement.ItemType == ItemTypeEnum.MemberOfComplexItem || firstElement.ItemType == ItemTypeEnum.Member || firstElement.ItemType == ItemTypeEnum.List)
        {
            parentId = keyElements[parameterElementIndex + 2].ItemId;
        }

        string parameterMemberName = this.eddService.GetParameterMemberName(idedValueItemReferenceIdentifier, context);

        ParameterTypeAndSize parameterTypeAndSize = this.eddService.GetParameterTypeAndSize(idedValueItemReferenceIdentifier, context);
        // Both EDD lookups run before the external resolver is asked, so a StatusException from
        // either of them sends the whole chain to the fallback.
        return this.externalDefaultValueResolver.GetDefaultValue(systemId, idedValueItemReferenceIdentifier, parameterMemberName, parentId, parameterTypeAndSize);
    }

    /// <summary>
    /// Passes the call straight to the list-count provider, with no fallback or null check.
    /// </summary>
    public IEnumerable<ListAndCountParameter> GetListCountVariableTable(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        return this.listCountVariableDefaultValueResolver.GetListAndCountParameters(referenceIdentifier, context);
    }
}
