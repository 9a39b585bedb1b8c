using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

// The state ProcessSendRequest keeps while it completes a send, and the value change it reports for
// each requested reference when no value came: no value, a quality telling why, the request's context.

/// <summary>The call context of the request being completed.</summary>
internal class CallContextHolder
{
    public CallHandleContext CallContext;
}

/// <summary>The send's result.</summary>
internal class ResponseState
{
    public CallContextHolder Holder;

    public SendRequestResult SendResult;

    /// <summary>The change of a reference whose send failed: bad, with the send's status.</summary>
    public ValueChange BuildValueChangeFromSendResult(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        var sourceValue = new SourceValue(null, new DataQuality(QualityEnum.ShuttingDown, SendResult.Status), DateTime.UtcNow);
        return new ValueChange(referenceIdentifier, null, "ParameterValue", sourceValue, Holder.CallContext);
    }
}

/// <summary>The quality the write handler gave the reply.</summary>
internal class ParseState
{
    public ResponseState Holder;

    public DataQuality Quality;

    /// <summary>The change of a reference whose reply gave no entries: the reply's quality.</summary>
    public ValueChange BuildValueChangeFromQuality(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return new ValueChange(referenceIdentifier, null, "ParameterValue", new SourceValue(Quality, DateTime.UtcNow), Holder.Holder.CallContext);
    }
}

/// <summary>The status exception the reply failed with.</summary>
internal class ExceptionState
{
    public CallContextHolder Holder;

    public StatusException StatusException;

    /// <summary>The change of a reference whose reply failed: bad, with the exception's status.</summary>
    public ValueChange BuildValueChangeFromException(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        var sourceValue = new SourceValue(null, new DataQuality(QualityEnum.ShuttingDown, StatusException.Status), DateTime.UtcNow);
        return new ValueChange(referenceIdentifier, null, "ParameterValue", sourceValue, Holder.CallContext);
    }
}

/// <summary>The quality given on any other failure.</summary>
internal class QualityState
{
    public CallContextHolder Holder;

    public DataQuality Quality;

    public ValueChange BuildValueChangeFromQualityContext(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return new ValueChange(referenceIdentifier, null, "ParameterValue", new SourceValue(Quality, DateTime.UtcNow), Holder.CallContext);
    }
}
