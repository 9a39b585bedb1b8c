using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// The online view of a device: it sends commands to the device and pauses and resumes its polling.
/// </summary>
public interface DeviceOnlineViewNode : IViewNode
{
    IAsyncResult BeginSendRequest(SendCommRequestSpecifier specifier, AsyncCallback callback, object asyncState);

    SendCommRequestResult EndSendRequest(IAsyncResult asyncResult);

    IAsyncResult BeginSendRawRequest(SendRawCommRequestSpecifier specifier, AsyncCallback callback, object asyncState);

    SendRequestResult EndSendRawRequest(IAsyncResult asyncResult);

    IAsyncResult BeginPausePolling(CallContext callContext, AsyncCallback callback, object asyncState);

    PausePollingResult EndPausePolling(IAsyncResult asyncResult);

    IAsyncResult BeginResumePolling(CallContext callContext, AsyncCallback callback, object asyncState);

    ResumePollingResult EndResumePolling(IAsyncResult asyncResult);
}

/// <summary>
/// A view of a device that scans the device.
/// </summary>
public interface ActionDispatcher
{
    IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, AsyncCallback callback, object asyncState);

    ScanDeviceResult EndScanDevice(IAsyncResult asyncResult);
}

/// <summary>
/// A view of a device that applies a DD template to its configuration.
/// </summary>
public interface ConfigureNodeBase : INode
{
    IAsyncResult BeginGetDdTemplateByName(string templateName, CallContext context, AsyncCallback callback, object state);

    Status EndInvokeStatus(IAsyncResult asyncResult);
}

/// <summary>
/// A node that reads its bookmark from the configuration.
/// </summary>
public interface DdObject : INode
{
    IAsyncResult BeginGetBookmark(CallContext context, AsyncCallback callback, object state);

    Velledex.CCS.InformationModel.Data.BookmarkResult EndGetBookmark(IAsyncResult asyncResult);
}

/// <summary>
/// A node under which bookmarks are resolved; its time stamp goes with each bookmark stored for it.
/// </summary>
public interface MethodObject : INode
{
    DateTime TimeStamp { get; }
}

/// <summary>
/// A bookmark stored for a node: the reference it names, the type of its value and when it was taken.
/// </summary>
public class BookmarkData : NamedItem
{
    public BookmarkData(string key, Type valueType, DateTime timeStamp, Reference reference) : base(key)
    {
        ValueType = valueType;
        TimeStamp = timeStamp;
        Reference = reference;
    }

    public Type ValueType { get; private set; }

    public DateTime TimeStamp { get; private set; }

    public Reference Reference { get; private set; }
}

/// <summary>
/// Reads the bookmark text a client passes: the identifier, the value type and the reference it names.
/// </summary>
public interface IConversionSupport
{
    DdItemReferenceIdentifier ParseReferenceId(string bookmarkData);

    Type ResolveUidGeneratorType(string bookmarkData);

    Reference ParseBookmark(string bookmarkData);
}
