/*
 * Holds small pieces of state used around actions and node configuration. Most classes are plain
 * get/set pairs over private fields with no checks, so any value, including null, is stored as
 * given. StatusEntry pairs a Status with an OperationState, which tracks an attribute update
 * request, its subscription source and a completion flag. NodeConfiguration differs: its setters
 * are private, so its constructor fixes all values, after rejecting null arguments and resolving
 * the node's protocol through the device information service.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Mutable pairing of an action id and a status; nothing keeps the two consistent, so callers set
/// both.
/// </summary>
public class ActionStatusHolder
{
	private ActionId _actionId;
	private Status _status;

	public ActionId GetActionId()
	{
		return _actionId;
	}

	public void SetActionId(ActionId actionId)
	{
		_actionId = actionId;
	}

	public Status GetStatus()
	{
		return _status;
	}

	public void SetStatus(Status status)
	{
		_status = status;
	}
}

/// <summary>
/// Same shape as ActionStatusHolder; its setters are public, so a stored value can still be
/// replaced.
/// </summary>
public class ActionStatusSnapshot
{
	private ActionId _actionId;
	private Status _status;

	public ActionId GetActionId()
	{
		return _actionId;
	}

	public void SetActionId(ActionId actionId)
	{
		_actionId = actionId;
	}

	public Status GetStatus()
	{
		return _status;
	}

	public void SetStatus(Status status)
	{
		_status = status;
	}
}

/// <summary>
/// Keeps a configure callback with its call context and an untyped value; GetValue returns the
/// object as stored, so callers must cast it.
/// </summary>
public class ActionCallbackBinding
{
	private CallContext _callContext;
	private IActionConfigureCallback _actionConfigure;
	private object _cfgSpecifierObject;

	public CallContext GetCallContext()
	{
		return _callContext;
	}

	public void SetCallContext(CallContext callContext)
	{
		_callContext = callContext;
	}

	public IActionConfigureCallback GetCallback()
	{
		return _actionConfigure;
	}

	public void SetCallback(IActionConfigureCallback callback)
	{
		_actionConfigure = callback;
	}

	public object GetValue()
	{
		return _cfgSpecifierObject;
	}

	public void SetValue(object value)
	{
		_cfgSpecifierObject = value;
	}
}

public class StatusEntry
{
	private Status _status;
	private OperationState _state;

	public Status GetStatus()
	{
		return _status;
	}

	public void SetStatus(Status status)
	{
		_status = status;
	}

	public OperationState GetState()
	{
		return _state;
	}

	public void SetState(OperationState state)
	{
		_state = state;
	}
}

public class NodeConfiguration
{
	private SystemId _nodeSystemId;
	private string _nodeAttribute;
	/// <summary>
	/// Read and written through GetIndex and SetIndex, not through accessors matching the field
	/// name.
	/// </summary>
	private UInt32 _interval;
	private CallContext _callContext;
	private IConfigurationPublishing _publishCallback;
	private object _customObject;
	private IProtocol _protocol;

	public SystemId GetSystemId()
	{
		return _nodeSystemId;
	}

	private void SetSystemId(SystemId nodeSystemId)
	{
		_nodeSystemId = nodeSystemId;
	}

	public string GetNodeAttribute()
	{
		return _nodeAttribute;
	}

	private void SetNodeAttribute(string nodeAttribute)
	{
		_nodeAttribute = nodeAttribute;
	}

	public UInt32 GetIndex()
	{
		return _interval;
	}

	private void SetIndex(UInt32 interval)
	{
		_interval = interval;
	}

	public CallContext GetCallContext()
	{
		return _callContext;
	}

	private void SetCallContext(CallContext callContext)
	{
		_callContext = callContext;
	}

	public IConfigurationPublishing GetPublishing()
	{
		return _publishCallback;
	}

	private void SetPublishing(IConfigurationPublishing publishCallback)
	{
		_publishCallback = publishCallback;
	}

	public object GetTag()
	{
		return _customObject;
	}

	private void SetTag(object customObject)
	{
		_customObject = customObject;
	}

	public IProtocol GetProtocol()
	{
		return _protocol;
	}

	private void SetProtocol(IProtocol protocol)
	{
		_protocol = protocol;
	}

	/// <summary>
	/// All null checks run before any field is assigned. nodeSystemId, customObject and
	/// deviceInformationService are not checked here, and customObject is stored as given.
	/// </summary>
	public NodeConfiguration(
		SystemId nodeSystemId, string nodeAttribute, UInt32 interval, 
		CallContext callContext,
		IConfigurationPublishing publishCallback,
		object customObject,
		IDeviceInformationService deviceInformationService
		)
	{
		if (nodeAttribute == null)
		{
			throw new System.ArgumentException(string.Format("Node attribute is null"));
		}
		if (callContext == null)
		{
			throw new System.ArgumentException(string.Format("Call context is null"));
		}
		if (publishCallback == null)
		{
			throw new System.ArgumentException(string.Format("Publish callback is null"));
		}
		SetSystemId(nodeSystemId); 
		SetIndex(interval);
		SetNodeAttribute(nodeAttribute);
		SetCallContext(callContext);
		SetPublishing(publishCallback);
		SetTag(customObject);
		// The protocol lookup runs last, so an unsupported protocol throws only after the other
		// fields are set, and the constructor still does not complete.
		SetProtocol(GetProtocol(deviceInformationService, nodeSystemId));
	}

	/// <summary>
	/// Asks the service for the protocol of the given system id and returns it only when the result
	/// status is successful; any other status becomes a StatusException with UnsupportedProtocol.
	/// </summary>
	private IProtocol GetProtocol(
		IDeviceInformationService deviceInformationService,
		SystemId selector
		)
	{
		IProtocol protocol;
		GetProtocolResult result = deviceInformationService.GetProtocol(selector);
		if(!result.Status.IsSuccessful)
		{
			throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnsupportedProtocol), "invalid protocol");
		}
		protocol = result.Protocol;
		return protocol;
	}
}

/// <summary>
/// Mutable progress record for one operation; the completion flag starts false and changes only
/// through SetIsComplete.
/// </summary>
public class OperationState
{
	private IAttributeUpdater _request;
	private ISubscriptionSource _response;
	private bool _isComplete;

	public IAttributeUpdater GetRequest()
	{
		return _request;
	}

	public void SetRequest(IAttributeUpdater request)
	{
		_request = request;
	}

	public ISubscriptionSource GetResponse()
	{
		return _response;
	}

	public void SetResponse(ISubscriptionSource response)
	{
		_response = response;
	}

	public bool GetIsComplete()
	{
		return _isComplete;
	}

	public void SetIsComplete(bool isComplete)
	{
		_isComplete = isComplete;
	}
}

public class StatusHolder
{
	private Status _status;

	public Status GetStatus()
	{
		return _status;
	}

	public void SetStatus(Status status)
	{
		_status = status;
	}
}

/// <summary>
/// Derived types must pass a name to this constructor; the setter is private, so the name cannot
/// change afterwards, and null is accepted.
/// </summary>
public abstract class NamedItem
{
	private string _name;

	protected NamedItem(string name)
	{
		SetName(name);
	}

	public string GetName()
	{
		return _name;
	}

	private void SetName(string name)
	{
		_name = name;
	}
}

/// <summary>
/// Two untyped slots; nothing links their values.
/// </summary>
public class ObjectPair
{
	private object _primary;
	private object _secondary;

	public object GetPrimary()
	{
		return _primary;
	}

	public void SetPrimary(object primary)
	{
		_primary = primary;
	}

	public object GetSecondary()
	{
		return _secondary;
	}

	public void SetSecondary(object secondary)
	{
		_secondary = secondary;
	}
}
