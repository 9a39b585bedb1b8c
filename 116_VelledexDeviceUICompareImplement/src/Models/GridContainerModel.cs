/*
 * Flattens a grid layout into a list of its parameters for comparison. GetItems loads the grid
 * content once, then keeps only the vectors that were read successfully, reads each vector's value
 * list and collects the values that are parameters. When a vector has a non-empty heading, each of
 * its parameters is also registered with the label provider together with its row position and
 * that heading. Failed reads are logged as warnings and skipped rather than thrown.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Common.LogEntry;
using Velledex.DeviceUI.Compare.Common.Models;
using Velledex.DeviceUI.Compare.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.Compare.Implementation.Models
{
    public class GridContainerModel : UidContainerModel
    {
        public GridContainerModel(IUidBase uid, ILogger logger, IParameterCompareLabelProvider parameterLabelProvider) : base(uid, logger)
        {
            this.parameterLabelProvider = parameterLabelProvider;
        }

        /// <summary>
        /// Receives one label per headed parameter, keyed by this container.
        /// </summary>
        private IParameterCompareLabelProvider parameterLabelProvider;

        /// <summary>
        /// Returns an empty sequence when the grid content could not be loaded.
        /// </summary>
        public override async Task<IEnumerable<IUidBase>> GetItems()
        {
            List<IUidBase> items = new List<IUidBase>();

            await GetContent().ConfigureAwait(false);

            if (UidContent == null)
            {
                return items.AsEnumerable();
            }

            List<IUidVector> vectorList = await this.GetVectorList().ConfigureAwait(false);

            List<IUidBase> newItems = await this.GetItems(vectorList).ConfigureAwait(false);
            items.AddRange(newItems);

            return items.AsEnumerable();
        }

        /// <summary>
        /// Vectors whose value list fails are logged and contribute nothing.
        /// </summary>
        private async Task<List<IUidBase>> GetItems(List<IUidVector> itemCollection)
        {
            List<IUidBase> items = new List<IUidBase>();

            foreach (var item in itemCollection)
            {
                // Task.Run moves the synchronous value-list read onto the thread pool so the
                // caller is not blocked.
                ResultList<object> heading = await Task.Run(() => item.GetValueList()).ConfigureAwait(false);
                if (heading.Status.IsSuccessful)
                {
                    // The heading's Data becomes the label text for every parameter in this
                    // vector.
                    List<IUidBase> getHeadingItems = GetItems(heading, item.GetHeading().Data);
                    items.AddRange(getHeadingItems);
                }
                else
                {
                    CompareContainerLogEntry message = new CompareContainerLogEntry("[GridContainerModel] Failed to get the ValueList from the Vector.", new List<string> { nameof(GridContainerModel) }, TraceEventType.Warning);
                    message.ExtendedProperties.Add(nameof(heading.Status), heading.Status);
                    Logger.Log(message);
                }
            }

            return items;
        }

        /// <summary>
        /// Rows are numbered from 1 in value-list order and counted separately within each vector.
        /// </summary>
        private List<IUidBase> GetItems(ResultList<object> headingsCollection, string setHeading)
        {
            {
                List<IUidBase> items = new List<IUidBase>();

                int row = 1;

                foreach (var heading in headingsCollection.ItemsList)
                {
                    // Because of continue, a failed value does not advance the row counter. For
                    // example, the values [param A, non-parameter B, failed C, param D] give A row
                    // 1 and D row 3.
                    if (heading.Status.IsSuccessful == false)
                    {
                        CompareContainerLogEntry message = new CompareContainerLogEntry("[GridContainerModel] Failed to get a value from the ValueList of the Vector.", new List<string> { nameof(GridContainerModel) }, TraceEventType.Warning);
                        message.ExtendedProperties.Add(nameof(heading.Status), heading.Status);
                        Logger.Log(message);
                        continue;
                    }

                    IUidParameter parameter = heading.Data as IUidParameter;
                    if (parameter != null)
                    {
                        items.Add(parameter);

                        // Without a heading, the parameter is still returned but gets no label.
                        if (string.IsNullOrEmpty(setHeading) == false)
                        {
                            parameterLabelProvider.Add(this, new ParameterContainerLabel(parameter, row, setHeading));
                        }
                    }

                    // Values that read successfully but are not parameters still use up a row
                    // number.
                    row++;
                }

                return items;
            }
        }

        /// <summary>
        /// Loads the content lazily and caches it in UidContent, so later calls reuse it. The cast
        /// throws if Uid is not a grid layout.
        /// </summary>
        public override async Task<IUidContent> GetContent()
        {
            if (UidContent == null)
            {
                var uidGridContentPromise = await Task.Run(() => ((IUidLayout<IUidGridContent>)Uid).GetContent()).ConfigureAwait(false);
                // On failure UidContent stays null, so the next call tries the load again.
                if (uidGridContentPromise.Status.IsSuccessful)
                {
                    UidContent = uidGridContentPromise.Data;
                }
            }

            return UidContent;
        }

        /// <summary>
        /// Requires UidContent to be loaded, as GetItems ensures before calling it.
        /// </summary>
        private ResultList<IUidVector> GetVectorResultList()
        {
            IUidGridContent grid = (IUidGridContent)UidContent;

            var vectorList = grid.GetVectorList();

            return vectorList;
        }

        private async Task<List<IUidVector>> GetVectorList()
        {
            ResultList<IUidVector> vectorList = await Task.Run(() => GetVectorResultList()).ConfigureAwait(false);

            List<IUidVector> items = new List<IUidVector>();
            foreach (var vector in vectorList.ItemsList)
            {
                if (vector.Status.IsSuccessful)
                {
                    items.Add(vector.Data);
                }
                else
                {
                    CompareContainerLogEntry message = new CompareContainerLogEntry("[GridContainerModel] Failed to get a Vector from the Grid.", new List<string> { nameof(GridContainerModel) }, TraceEventType.Warning);
                    message.ExtendedProperties.Add(nameof(vector.Status), vector.Status);
                    Logger.Log(message);
                }
            }

            return items;
        }
    }
}
