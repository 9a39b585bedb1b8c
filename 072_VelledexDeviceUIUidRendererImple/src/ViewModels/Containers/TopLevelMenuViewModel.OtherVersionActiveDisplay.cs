/*
 * Chooses what the active display shows and decides whether the menu may close.
 * UpdateActiveDisplay passes UidNode, or else UidBaseNode, to the shared DeviceUIFrameViewModel
 * instance as a new display on a long-running task. CanClose asks the child items one by one and
 * stops at the first refusal.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.UI.Client.Implementations.Common.Enums;
using Velledex.CCS.UI.Client.Implementations.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.Utils;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.Utilities.Common;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
  public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer
  {
    private async Task<Status> UpdateActiveDisplay()
    {
      // Stays null when neither node is set, or when the display call has not finished by the time
      // the method returns.
      Status status = null;
      if (UidNode != null)
      {
        // Unwrap makes this await cover the inner async ShowDisplay call, not just the starting of
        // the outer task.
        await Task.Factory.StartNew(async () =>
        {
          status = await DeviceUIFrameViewModel.Instance.ShowDisplay(Common.ShowDisplayActions.ShowNew(UidNode), false).ConfigureAwait(false);
        }, TaskCreationOptions.LongRunning).Unwrap().ConfigureAwait(false);
      }
      else if (UidBaseNode != null)
      {
        // Only layouts with these two content types are awaited; any other base node is shown
        // without waiting.
        if (UidBaseNode is IUidLayout<IUidLayoutContent> || UidBaseNode is IUidLayout<IUidEditDisplayContent>)
        {
          await Task.Factory.StartNew(async () =>
          {
            status = await DeviceUIFrameViewModel.Instance.ShowDisplay(Common.ShowDisplayActions.ShowNew(UidBaseNode), false).ConfigureAwait(false);
          }, TaskCreationOptions.LongRunning).Unwrap().ConfigureAwait(false);
        }
        else
        {
          // Nothing waits for this task, so the status returned below may still be null.
          Task.Factory.StartNew(async () =>
          {
            status = await DeviceUIFrameViewModel.Instance.ShowDisplay(Common.ShowDisplayActions.ShowNew(UidBaseNode), false).ConfigureAwait(false);
          }, TaskCreationOptions.LongRunning).FireAndForget();
        }
      }
      return status;
    }

    public async virtual Task<bool> CanClose()
    {
      if (ItemList != null)
      {
        List<IItemViewModel> vml = new List<IItemViewModel>();
        // ToList takes a snapshot of ItemList. Complex items are asked before containers, and an
        // item that implements both interfaces is added twice.
        vml.AddRange(ItemList.ToList().OfType<IComplexItemViewModel>().ToList().AsEnumerable<IItemViewModel>().Cast<IItemViewModel>().ToList());
        vml.AddRange(ItemList.ToList().OfType<IContainerViewModel>().ToList().AsEnumerable<IItemViewModel>().Cast<IItemViewModel>().ToList());
        using (List<IItemViewModel>.Enumerator enumerator = vml.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            IItemViewModel vm = enumerator.Current;
            if (vm is IComplexItemViewModel)
              if (!await ((IComplexItemViewModel)vm).CanClose().ConfigureAwait(false)) return await Task.FromResult(false).ConfigureAwait(false);
            if (vm is IContainerViewModel)
              if (!await ((IContainerViewModel)vm).CanClose().ConfigureAwait(false)) return await Task.FromResult(false).ConfigureAwait(false);
          }
        }
      }
      // Reached when ItemList is null or empty, or when every child agreed to close.
      return await Task.FromResult(true);
    }
  }
}
