using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

// The state WriteValues keeps per written item, and the per-identifier results it builds from it.
// A failed identifier's result carries the identifier without a value, as a device write (not local).

/// <summary>Matches identifiers against the value being written.</summary>
internal class ValueIdentifierFilter
{
    public WriteValueInfo ValueInfo;

    /// <summary>True when the identifier names the same value as the one being written.</summary>
    public bool MatchesValueIdentifier(IdedValueItemReferenceIdentifier identifier)
    {
        return ((DdItemReferenceIdentifier)identifier).ValueAccessKeyEquals(ValueInfo.ValueIdentifier);
    }
}

/// <summary>The result of the device send.</summary>
internal class SendResultHolder
{
    public SendRequestResult SendResult;

    public WriteValueInfoResult BuildWriteResult(IdedValueItemReferenceIdentifier identifier)
    {
        return new WriteValueInfoResult(new WriteValueInfo(identifier, null, false), SendResult.Status);
    }
}

/// <summary>The status and communication response the write handler read from the reply.</summary>
internal class SourceResultHolder
{
    public Status Status;

    public CommunicationResponse Response;

    public WriteValueInfoResult BuildWriteResultWithResponse(IdedValueItemReferenceIdentifier identifier)
    {
        return new WriteValueInfoResult(new WriteValueInfo(identifier, null, false), Status, Response);
    }
}

/// <summary>A status given to each identifier of a write whose reply held no entries.</summary>
internal class ConfigStatusWriteResult
{
    public ConfigurationStatus ConfigStatus;

    public WriteValueInfoResult BuildConfigStatusWriteResult(IdedValueItemReferenceIdentifier identifier)
    {
        return new WriteValueInfoResult(new WriteValueInfo(identifier, null, false), ConfigStatus);
    }
}

/// <summary>The status exception a write failed with.</summary>
internal class StatusExceptionHolder
{
    public StatusException StatusException;

    public WriteValueInfoResult BuildStatusExceptionWriteResult(IdedValueItemReferenceIdentifier identifier)
    {
        return new WriteValueInfoResult(new WriteValueInfo(identifier, null, false), StatusException.Status);
    }
}

/// <summary>The status a write failed with on any other exception.</summary>
internal class ConfigStatusWriteFailure
{
    public ConfigurationStatus ConfigStatus;

    public WriteValueInfoResult BuildConfigStatusFailureResult(IdedValueItemReferenceIdentifier identifier)
    {
        return new WriteValueInfoResult(new WriteValueInfo(identifier, null, false), ConfigStatus);
    }
}
