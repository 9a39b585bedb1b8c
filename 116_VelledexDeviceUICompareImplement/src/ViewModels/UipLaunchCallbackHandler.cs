/*
 * Rejects every UIP launch callback, because InvokeUip throws NotSupportedException on every call,
 * whatever id and label it receives.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
  public class UipLaunchCallbackHandler : IUipLaunchNotificationCallback
  {
    public void InvokeUip(Guid uipId, string uipLabel) => throw new NotSupportedException();
  }
}
