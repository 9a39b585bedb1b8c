/*
 * Adapts a device value reader to the system default value interface, passing each request
 * straight through and wrapping any value found as a default value tagged with file-default
 * quality.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Fdi.Core;
using System;

public class DeviceValueProvider : ISystemDefaultValueReader
{
    private readonly IDeviceValueReader _ddFile;

    public DeviceValueProvider(IDeviceValueReader ddFile)
    {
        // A null file is rejected here so ReadSystemDefaultValue can use _ddFile without checking.
        if (ddFile == null)
        {
            throw new ArgumentNullException(nameof(ddFile));
        }

        _ddFile = ddFile;
    }

    #region ISystemDefaultValueReader Members

    public DefaultValue ReadSystemDefaultValue(SystemId objectSystemId, IdedValueItemReferenceIdentifier objectValueItemId, CallHandleContext eddFileCallHandleContext)
    {
        object propertyValue = _ddFile.ReadValue(objectSystemId, objectValueItemId, eddFileCallHandleContext);

        // When the reader finds no value, the result is null rather than an empty DefaultValue, so
        // callers must check for null.
        if (propertyValue == null)
        {
            return null;
        }

        // Every non-null value gets the same FileDefaultValue quality, whatever its type or
        // source.
        return new DefaultValue(propertyValue, new DataQuality(QualityEnum.FileDefaultValue));
    }

    #endregion
}
