/*
 * Base for device icon builders. It keeps the EDD service passed at construction for subclasses
 * and a builder Type that is null until SetBuilderType is called. Subclasses supply GetDeviceIcon.
 */
using System;

using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Fdi.Core;

public abstract class DeviceIconBuilderBase : IDeviceIconBuilder
{
    private Type builderType;

    private IEddService eddService;

    protected DeviceIconBuilderBase(IEddService eddService)
    {
        SetEddService(eddService);
    }

    public Type BuilderType => builderType;

    public void SetBuilderType(Type builderType)
    {
        this.builderType = builderType;
    }

    protected IEddService GetEddService()
    {
        return eddService;
    }

    private void SetEddService(IEddService eddService)
    {
        this.eddService = eddService;
    }

    public abstract EddServiceReference GetDeviceIcon(CallHandleContext context);
}
