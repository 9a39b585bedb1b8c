/*
 * Keeps, for each container, the labels of its parameters and turns one into display text. Add
 * files a label under its container, keeping the first label given for each parameter, and Get
 * finds that label and formats it. Dispose empties the shared dictionary once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation
{
  public class ParameterCompareLabelProvider : IParameterCompareLabelProvider, IDisposable
  {
    /// <summary>
    /// Within one container's list, entries added through Add have distinct UidParameter values.
    /// </summary>
    private ConcurrentDictionary<IUidContainerModel, List<IParameterContainerLabel>> _labels = new ConcurrentDictionary<IUidContainerModel, List<IParameterContainerLabel>>();

    private bool _disposed;

    public void Add(IUidContainerModel container, IParameterContainerLabel labelModel)
    {
      List<IParameterContainerLabel> containerLabels;

      if (_labels.ContainsKey(container))
        containerLabels = _labels[container];
      else
        containerLabels = _labels.GetOrAdd(container, key => new List<IParameterContainerLabel> { labelModel });

      if (containerLabels != null)
      {
        IParameterContainerLabel parameterContainerLabel = containerLabels.Find(label => label.UidParameter == labelModel.UidParameter);
        // A later label for a parameter that is already listed is ignored.
        if (parameterContainerLabel == null)
          containerLabels.Add(labelModel);
      }
    }

    public string Get(IUidContainerModel container, IUidParameter uidParameter)
    {
      // Stays empty when the container is unknown or has no label for this parameter.
      string retVal = string.Empty;

      if (_labels.TryGetValue(container, out List<IParameterContainerLabel> containerLabels))
      {
        IParameterContainerLabel parameterContainerLabel = containerLabels.Find(label => label.UidParameter == uidParameter);
        if (parameterContainerLabel != null)
          retVal = $"{parameterContainerLabel.Label} {parameterContainerLabel.Index}";
      }
      return retVal;
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
          _labels.Clear();

        // Set on every first call, so later calls do nothing.
        _disposed = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }
  }
}
