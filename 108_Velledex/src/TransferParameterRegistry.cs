using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// Class which provides services for managing a cache of Bulk Edit Parameters and their
/// dirty states
/// </summary>
internal class TransferParameterRegistry : IReferenceEditor
{
  /// <summary>
  /// Gets or sets the system identifier.
  /// </summary>
  public SystemId SystemId { get; set; }

  /// <summary>
  /// lock object used for thread safety
  /// </summary>
  private readonly object _lockObject = new object();

  /// <summary>
  /// The bulk edit parameters and their dirty flags
  /// </summary>
  private readonly Dictionary<string, TransferParameterContainer> _cacheMap = new Dictionary<string, TransferParameterContainer>();

  /// <summary>
  /// Initializes a new instance of the <see cref="TransferParameterRegistry"/> class.
  /// </summary>
  /// <param name="systemId">The system identifier.</param>
  public TransferParameterRegistry(SystemId systemId)
  {
    SystemId = systemId;
  }

  /// <summary>
  /// Determines whether a given parameter has changed since the last time the dirty flag has been reset
  /// </summary>
  /// <param name="reference">The parameter's reference.</param>
  /// <returns><c>true</c> if the parameter has changed since the last reset; otherwise, <c>false</c></returns>
  public bool ShouldTransfer(Reference reference)
  {
    if (reference is null)
    {
      throw new ArgumentNullException(nameof(reference));
    }

    var returnValue = false;

    lock (_lockObject)
    {
      // Entries are keyed by the reference's string form, so two distinct Reference objects with
      // the same ToString() share one entry and the later write replaces the earlier.
      var serialisedReference = GetSerialisedReference(reference);

      if (_cacheMap.ContainsKey(serialisedReference))
      {
        // A reference with no entry reports false, the same as an entry whose flag is clear, so
        // callers cannot tell "not cached" from "clean" here; use Contains for that.
        returnValue = _cacheMap[serialisedReference].ShouldTransfer;
      }
    }

    return returnValue;
  }

  /// <summary>
  /// Provides a copy of the current dirty cache
  /// </summary>
  /// <returns>A Dictionary of the cache key values and their current state</returns>
  public Dictionary<string, TransferParameterContainer> Snapshot()
  {
    var returnValue = new Dictionary<string, TransferParameterContainer>();

    lock (_lockObject)
    {
      // The dictionary is copied under the lock, so later adds and removals do not show in the
      // result, but the container values are the same instances the registry holds.
      returnValue = _cacheMap.ToDictionary(x => x.Key, x => x.Value);
    }

    return returnValue;
  }

  /// <summary>
  /// Provides a list of all the parameters currently in the cache
  /// </summary>
  /// <returns>The cached parameter references</returns>
  public List<Reference> GetReferences()
  {
    var returnValue = new List<Reference>();

    lock (_lockObject)
    {
      // References come from the stored containers, one per key, so the list holds no duplicate
      // keys and its order follows the dictionary's enumeration.
      foreach (var transferParameterContainer in _cacheMap.Values)
      {
        returnValue.Add(transferParameterContainer.Reference);
      }
    }

    return returnValue;
  }

  /// <summary>
  /// Sets the specified reference to indicate that it is dirty or not.
  /// </summary>
  /// <param name="reference">The reference.</param>
  /// <param name="dirty">if set to <c>true</c> it indicates that the parameter is dirty (in need of a transfers).</param>
  /// <returns><c>true</c> if successful, <c>false</c> if not.</returns>
  public bool TryAdd(Reference reference, bool dirty, ParameterTypeAndSize parameterTypeAndSize, DefaultValue defaultValue, string modificationTime)
  {
    if (reference is null)
    {
      throw new ArgumentNullException(nameof(reference));
    }

    var returnValue = false;

    lock (_lockObject)
    {
      var serialisedReference = GetSerialisedReference(reference);

      if (_cacheMap.ContainsKey(serialisedReference))
      {
        // An existing entry is replaced with a new container, not updated, so every field
        // including the dirty flag is overwritten; the method therefore always returns true.
        _cacheMap[serialisedReference] = new TransferParameterContainer(reference, dirty, parameterTypeAndSize, defaultValue, modificationTime);
        returnValue = true;
      }
      else
      {
        _cacheMap.Add(serialisedReference, new TransferParameterContainer(reference, dirty, parameterTypeAndSize, defaultValue, modificationTime));
        returnValue = true;
      }
    }

    return returnValue;
  }

  /// <summary>
  /// Clears the bulk edit parameters cache.
  /// </summary>
  /// <returns><c>true</c> if successful, <c>false</c> if not.</returns>
  public bool ClearAll()
  {
    var returnValue = false;

    lock (_lockObject)
    {
      _cacheMap.Clear();
      returnValue = true;
    }

    return returnValue;
  }

  /// <summary>
  /// Marks all the provided parameters as clean and removes them from the cache.
  /// </summary>
  /// <param name="parameters">The parameters which are to be removed.</param>
  /// <returns>A Dictionary of the processed parameters</returns>
  public Dictionary<string, bool> RemoveRange(List<Reference> parameters)
  {
    if (parameters is null)
    {
      throw new ArgumentNullException(nameof(parameters));
    }

    var returnValue = new Dictionary<string, bool>();

    lock (_lockObject)
    {
      // A null element in the list is not checked and fails inside the lock when serialised,
      // leaving the references before it already removed.
      foreach (var parameter in parameters)
      {
        var serialisedReference = GetSerialisedReference(parameter);
        // Removing a reference that is not cached is a no-op, but it is still reported as
        // processed with true.
        _cacheMap.Remove(serialisedReference);

        // Add throws if the list holds the same reference twice, after the first copy has been
        // removed, so the list must not contain duplicates.
        returnValue.Add(serialisedReference, true);
      }
    }

    return returnValue;
  }

  /// <summary>
  /// Checks to see if a given parameters is within the cache at all
  /// </summary>
  /// <param name="reference">The reference.</param>
  /// <returns>Whether the parameter is within the cache at all</returns>
  public bool Contains(Reference reference)
  {
    if (reference is null)
    {
      throw new ArgumentNullException(nameof(reference));
    }

    var returnValue = false;

    lock (_lockObject)
    {
      var serialisedReference = GetSerialisedReference(reference);
      returnValue = _cacheMap.ContainsKey(serialisedReference);
    }

    return returnValue;
  }

  /// <summary>
  /// Serialises the passed reference
  /// </summary>
  /// <param name="parameterReference">The parameter reference.</param>
  /// <returns>The serialised reference</returns>
  private string GetSerialisedReference(Reference parameterReference)
  {
    // This string is the only identity the cache uses; changing how it is built changes which
    // references collide.
    return parameterReference.ToString();
  }
}
