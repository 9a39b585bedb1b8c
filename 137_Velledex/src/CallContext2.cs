using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Class to support saving values while processing Actions.
/// </summary>
public class CallContext2 : ICallContext
{
	#region Private Instance Fields

	/// <summary>
	/// The dictionary that contains the values saved for passing to children
	/// </summary>
	private readonly IDictionary<string, object> contextDictionary;

	/// <summary>
	/// A field that will hold the created Workspace;
	/// </summary>
	private IWorkspace workspace;

	/// <summary>
	/// A field that will hold the created CallHandleContext
	/// </summary>
	private readonly CallHandleContext callHandleContext;

	/// <summary>
	/// A field that will hold the DependencyRecorder
	/// </summary>
	private IDependencyRecorder dependencyRecorder;

	/// <summary>
	/// Resource to be used by <code>CallingRecreateListAfterCountVariableValueReceived</code> getter/setter to protect updates.
	/// </summary>
	private object callingRecreateListAfterCountVariableValueReceivedLockObject;

	/// <summary>
	/// The value of <code>CallingRecreateListAfterCountVariableValueReceived</code>.
	/// </summary>
	private bool callingRecreateListAfterCountVariableValueReceivedDBackingField;

	/// <summary>
	/// A dictionary to store values that aren't ever passed to children
	/// </summary>
	private readonly Dictionary<string, object> builtInSaveValueForLaterAccessDictionary;

	#endregion Private Instance Fields

	#region Public Instance Properties

	/// <summary>
	/// Gets the workspace object.
	/// </summary>
	/// <returns> The workspace object.</returns>
	public IWorkspace Workspace
	{
		get { return this.workspace; }

		private set { this.workspace = value; }
	}

	/// <summary>
	/// Gets the context object.
	/// </summary>
	/// <returns> The context object.</returns>
	public CallHandleContext Context
	{
		get { return this.callHandleContext; }
	}

	/// <summary>
	/// Gets the IDependencyRecorder that is used to record dependencies encountered during a call.
	/// </summary>
	public IDependencyRecorder DependencyRecorder
	{
		get { return this.dependencyRecorder; }

		private set { this.dependencyRecorder = value; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether a list is being recreated after the value of its count variable was received.
	/// </summary>
	public bool CallingRecreateListAfterCountVariableValueReceived
	{
		get
		{
			bool valueToReturn;
			// Reads and writes of the flag take the same lock, so a value set on one thread is
			// seen by the next read on another.
			lock (this.callingRecreateListAfterCountVariableValueReceivedLockObject)
			{
				valueToReturn = this.callingRecreateListAfterCountVariableValueReceivedDBackingField;
			}

			return valueToReturn;
		}

		set
		{
			lock (this.callingRecreateListAfterCountVariableValueReceivedLockObject)
			{
				this.callingRecreateListAfterCountVariableValueReceivedDBackingField = value;
			}
		}
	}

	#endregion Public Instance Properties

	#region Public Constructors

	/// <summary>
	///  Constructs a CallContext2 that has references object.
	/// </summary>
	/// <param name="workspace">The workspace object that is setting the call context.</param>
	/// <param name="handleContext">The call handle context object.</param>
	public CallContext2(IWorkspace workspace, CallHandleContext handleContext)
	{
		// This is created first because the constructor's last step sets
		// CallingRecreateListAfterCountVariableValueReceived through its setter, which locks on
		// this object.
		this.callingRecreateListAfterCountVariableValueReceivedLockObject = new object();
		// Only workspace is checked. handleContext may be null, and Context then returns null.
		if (workspace == null)
		{
			throw new ArgumentNullException(nameof(workspace));
		}

		this.Workspace = workspace;

		this.callHandleContext = handleContext;
		this.contextDictionary = new Dictionary<string, object>();

		//Create the DependencyRecorder for use in this call context
		this.DependencyRecorder = new DependencyRecorder();

		//Create a dictionary to hold the values
		this.builtInSaveValueForLaterAccessDictionary = new Dictionary<string, object>();

		// This assigns the default value again, through the locked setter.
		this.CallingRecreateListAfterCountVariableValueReceived = false;
	}

	#endregion Public Constructors

	#region Public Instance Methods

	/// <summary>
	/// Puts a built-in value into the storage for later retrieval.
	/// </summary>
	/// <param name="referenceIdentifier">The reference identifier to use for the key of the dictionary</param>
	/// <param name="value">The value to store</param>
	public void PutValueToBuiltinSaveValuesStorage(IdedValueItemReferenceIdentifier referenceIdentifier, object value)
	{
		// The key is the identifier's full string, so two identifiers with equal full strings
		// share one stored value.
		string referencedVariableIdetifierString = referenceIdentifier.ToFullString();

		// The built-in store and the context dictionary have separate locks and separate contents.
		// Values put here are not returned by GetValue.
		lock (this.builtInSaveValueForLaterAccessDictionary)
		{
			// Putting an existing key replaces its value instead of throwing.
			if (this.builtInSaveValueForLaterAccessDictionary.ContainsKey(referencedVariableIdetifierString))
			{
				this.builtInSaveValueForLaterAccessDictionary[referencedVariableIdetifierString] = value;
			}
			else
			{
				this.builtInSaveValueForLaterAccessDictionary.Add(referencedVariableIdetifierString, value);
			}
		}
	}

	/// <summary>
	/// Gets a value from the built-in storage
	/// </summary>
	/// <param name="referenceIdentifier">The reference identifier to use for the key of the dictionary</param>
	/// <returns> If the value is in the dictionary, the value is returned. If the value is not in the dictionary, null is returned</returns>
	public object GetValueFromBuiltinSaveValuesStorage(IdedValueItemReferenceIdentifier referenceIdentifier)
	{
		// Null is returned both for a missing key and for a stored null, so callers cannot tell
		// the two apart.
		object valueToReturn = null;

		string referencedVariableIdetifierString = referenceIdentifier.ToFullString();

		lock (this.builtInSaveValueForLaterAccessDictionary)
		{
			//Try getting the value from the dictionary, the value may be null
			this.builtInSaveValueForLaterAccessDictionary.TryGetValue(referencedVariableIdetifierString, out valueToReturn);
		}

		//Return what is in the dictionary, this could be null
		return valueToReturn;
	}

	/// <summary>
	/// Sets the value associated with the provided key to the provided value.
	/// </summary>
	/// <param name="referenceIdentifier">The referenceidentifier to use as the key when storing the value.</param>
	/// <param name="value">The value to store. The value may be null.</param>
	public void SetValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value)
	{
		string referencedVariableIdetifierString = referenceIdentifier.ToFullString();

		// This follows the same locking and overwrite rule as the built-in store, on its own
		// dictionary.
		lock (this.contextDictionary)
		{
			if (this.contextDictionary.ContainsKey(referencedVariableIdetifierString))
			{
				this.contextDictionary[referencedVariableIdetifierString] = value;
			}
			else
			{
				this.contextDictionary.Add(referencedVariableIdetifierString, value);
			}
		}
	}

	/// <summary>
	/// Gets the value associated with the provided key.
	/// </summary>
	/// <param name="referenceIdentifier">The reference identifier to use as the key to return the value.</param>
	/// <returns>The value associated with the key. Could return null if there is not a value associated with the key, or the value associated is null.</returns>
	public object GetValue(IdedValueItemReferenceIdentifier referenceIdentifier)
	{
		// As with the built-in store, null means either that there is no entry or that a null was
		// stored.
		object valueToReturn = null;

		string referencedVariableIdetifierString = referenceIdentifier.ToFullString();

		lock (this.contextDictionary)
		{
			this.contextDictionary.TryGetValue(referencedVariableIdetifierString, out valueToReturn);
		}

		return valueToReturn;
	}

	#endregion Public Instance Methods
}
