/*
 * Holds the working state that a cell-analyzer state machine reads and updates while it groups
 * items into cells: the enumerator over the input, the current event, the previous state, the
 * items gathered for the cell in progress, and the master list of results. Each property is a
 * plain get/set over its field with no checks, so callers are responsible for keeping the fields
 * consistent. Dispose tears this state down field by field and leaves every field null, so a
 * second call finds nothing to do.
 */
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.FiniteStateMachine;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder
{
    public class CellAnalyzerContext<T> : ICellAnalyzerContext<T>, IDisposable
    {
        private IEnumerator<T> itemListEnumerator;
        private IState prevState;
        private List<T> masterList;
        private CellAnalyzerFsmEventsEnum itemEvent;
        private List<T> cellItemList;

        public IEnumerator<T> ItemListEnumerator { get { return this.itemListEnumerator; } set { this.itemListEnumerator = value; } }
        public CellAnalyzerFsmEventsEnum ItemEvent { get { return this.itemEvent; } set { this.itemEvent = value; } }
        public IState PreviousState { get { return this.prevState; } set { this.prevState = value; } }
        public List<T> MasterResultList { get { return this.masterList; } set { this.masterList = value; } }
        public List<T> CellItemList { get { return this.cellItemList; } set { this.cellItemList = value; } }

        public virtual void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // clear resources
            if (disposing)
            {
                // Dispose managed resources.
                try
                {
                    // Any exception thrown by these cleanup steps is swallowed, which also skips
                    // every step after the one that threw.
                    if(PreviousState != null)
                    {
                        PreviousState = null;
                    }

                    // The enumerator is disposed as well as dropped, so whatever the source
                    // sequence holds is released.
                    if (itemListEnumerator != null)
                    {
                        itemListEnumerator.Dispose();
                        itemListEnumerator = null;
                    }

                    if (MasterResultList != null)
                    {
                        // Only entries that are ICellViewModel are disposed, through a cast to
                        // IDisposable; items of other types are left alone before the list is
                        // cleared.
                        MasterResultList.OfType<ICellViewModel>().ToList().ForEach(item => ((IDisposable)item).Dispose());
                        MasterResultList.Clear();
                        MasterResultList.TrimExcess();
                        MasterResultList = null;
                    }

                    if (CellItemList != null)
                    {
                        CellItemList.Clear();
                        CellItemList.TrimExcess();
                        CellItemList = null;
                    }
                }
                catch (Exception)
                {
                    // do nothing                    
                }
            }
        }// Dispose(bool disposing)
    }
}
