/*
 * Turns a raw sequence of items into cells by handing it to an injected cell-analyzer state
 * machine, which does all the grouping. The constructor rejects a null state machine or logger.
 * GenerateCells rejects null input and returns a new empty list for an empty sequence without
 * calling the state machine. Otherwise it returns whatever the state machine produces. Dispose
 * disposes the state machine and drops the reference to it.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder
{
    public class CellCollectionBuilder<T> : ICellCollectionBuilder<T>, IDisposable
    {
        #region Private Members

        private ICellAnalyzerFiniteStateMachine<T> cellAnalyzerFsm;

        private readonly ILogger logger;

        #endregion Private Members

        #region Constructor

        public CellCollectionBuilder(ICellAnalyzerFiniteStateMachine<T> cellAnalyzerFiniteStateMachine, ILogger logger)
        {
            if (cellAnalyzerFiniteStateMachine == null)
            {
                throw new ArgumentNullException("cellAnalyzerFiniteStateMachine");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            cellAnalyzerFsm = cellAnalyzerFiniteStateMachine;
            this.logger = logger;
        }

        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Generate fully or partially completed cells by segregating the items in the list without
        /// considering any specific order or type
        /// </summary>
        /// <param name="rawListItems"></param>
        /// <returns></returns>
        public IEnumerable<T> GenerateCells(IEnumerable<T> rawListItems)
        {
            if (rawListItems == null)
            {
                throw new ArgumentNullException("rawListItems");
            }

            // Any() starts an enumeration of its own, so a lazily built sequence is enumerated
            // once here and again inside the state machine.
            if (!rawListItems.Any())
            {
                return new List<T>().AsEnumerable<T>();
            }

            return cellAnalyzerFsm.ProcessItemsIntoCells(rawListItems);
        }

        public virtual void Dispose()
        {
            Dispose(true);
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Exceptions from disposing the state machine are swallowed. The field is set to null only
        /// when its Dispose returns normally, and a repeated call does nothing once the field is
        /// null.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            // clear resources
            if (isDisposing)
            {
                // Dispose managed resources.
                try
                {
                    if (cellAnalyzerFsm != null)
                    {
                        cellAnalyzerFsm.Dispose();
                        cellAnalyzerFsm = null;
                    }
                }
                catch (Exception)
                {
                    // do nothing                    
                }
            }
        }

        #endregion Private Methods
    } // CellCollectionBuilder
}// Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder
