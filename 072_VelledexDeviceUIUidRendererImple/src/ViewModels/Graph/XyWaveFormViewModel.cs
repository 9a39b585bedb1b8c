/*
 * Builds the plotted points of an XY waveform from parallel X and Y value lists, kept in three
 * pairs: key points, data points and editable data points. The overridden point getters each pair
 * the i-th X entry with the i-th Y entry into a DataPointViewModel, stopping at NumberOfPoints
 * when it is positive. NumberOfPoints is shared state: GetDataPoints derives it from the data list
 * sizes while it is zero, and both point building and the single-coordinate check read it.
 * Editable lists are initialized, turned into EditableDataPoints and then subscribed, and building
 * them links each editable entry to its matching data-point entry.
 */
#region # Using Directives #

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

#endregion

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
   public partial class XyWaveFormViewModel : WaveformViewModel, IXyWaveformViewModel, IActionStateNotification
   {
      #region Private Fields
      /// <summary>
      /// Cap on how many X/Y pairs become points; zero or less builds every pair, while the
      /// unique-value count then reads no entries at all.
      /// </summary>
      private int _numberOfPoints;
      /// <summary>
      /// Set only by UpdateIsSingleDataCoordinate, which makes it true only when the counted X
      /// values and the counted Y values each collapse to one number.
      /// </summary>
      private bool _isPointingToASingleCoordinate;
      #endregion

      #region Public Properties

      public int NumberOfPoints
      {
         get { return _numberOfPoints; }
         set
         {
            RaiseAndSetIfChanged(ref _numberOfPoints, value);
         }
      }

      /// <summary>
      /// Entries pair by index with KeyPointYValueList; a length mismatch between the two makes
      /// GetKeyPoints return an empty collection rather than a partial one.
      /// </summary>
      public ItemCollection<object> KeyPointXValueList
      {
         get { return _keyPointXValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _keyPointXValueList, value);
         }
      }
      private ItemCollection<object> _keyPointXValueList = new ItemCollection<object>();

      public ItemCollection<object> KeyPointYValueList
      {
         get { return _keyPointYValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _keyPointYValueList, value);
         }
      }
      private ItemCollection<object> _keyPointYValueList = new ItemCollection<object>();

      public ItemCollection<object> DataPointXValueList
      {
         get { return _dataPointXValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _dataPointXValueList, value);
         }
      }
      private ItemCollection<object> _dataPointXValueList = new ItemCollection<object>();

      public ItemCollection<object> DataPointYValueList
      {
         get { return _dataPointYValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _dataPointYValueList, value);
         }
      }
      private ItemCollection<object> _dataPointYValueList = new ItemCollection<object>();

      /// <summary>
      /// Entries that are IParameterViewModel get their change callback pointed at the entry with
      /// the same index in DataPointXValueList when editable points are built.
      /// </summary>
      public ItemCollection<object> EditableDataPointXValueList
      {
         get { return _editableDataPointXValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _editableDataPointXValueList, value);
         }
      }
      private ItemCollection<object> _editableDataPointXValueList = new ItemCollection<object>();

      public ItemCollection<object> EditableDataPointYValueList
      {
         get { return _editableDataPointYValueList; }
         set
         {
            RaiseAndSetIfChanged(ref _editableDataPointYValueList, value);
         }
      }
      private ItemCollection<object> _editableDataPointYValueList = new ItemCollection<object>();

      public bool IsPointingToASingleCoordinate
      {
         get { return _isPointingToASingleCoordinate; }
         set
         {
            RaiseAndSetIfChanged(ref _isPointingToASingleCoordinate, value);
         }
      }
      #endregion

      #region Public Constructors

      public XyWaveFormViewModel(IUidXyWaveform uid, IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger) :
      base(uid, parameterDataPointFactory, hostActionNotificationService, logger)
      {

         // Checked after the base constructor has already received uid, so the base runs before a
         // null is rejected here.
         if (uid == null)
         {
            throw new ArgumentNullException("uid");
         }

         IsPointingToASingleCoordinate = false;
      }

      #endregion
      #region Public Methods

      /// <summary>
      /// Initializes the data and updates the waveform parameters.
      /// </summary>
      /// <returns>The task that waits for this function to complete.</returns>
      /// <inheritdoc />
      public override async Task<Status> InitializeDataAsync()
      {
         // The base initialization runs first so the editable-parameter update can see the init
         // and refresh outcome it leaves in the base flags.
         var status = await base.InitializeDataAsync();
         await UpdateWaveformParametersAsync();
         // Only the base status is reported; the outcome of the parameter update is not folded
         // into it.
         return status;
      }

      protected override ICollection<IDataPoint> GetKeyPoints()
      {
         return GetDataPoints(KeyPointXValueList, KeyPointYValueList);
      }

      /// <summary>
      /// Fills in NumberOfPoints the first time both lists exist while it is still zero, then
      /// refreshes the single-coordinate flag before building points.
      /// </summary>
      protected override ICollection<IDataPoint> GetDataPoints()
      {
         // A non-zero NumberOfPoints is kept as is, so later length changes do not recompute it;
         // with both lists empty it stays zero and is re-derived on every call.
         if (DataPointYValueList == null || DataPointXValueList == null || NumberOfPoints != 0)
         {
            UpdateIsSingleDataCoordinate();
            return GetDataPoints(DataPointXValueList, DataPointYValueList);
         }

         // For example 8 X values and 6 Y values give NumberOfPoints 6, but the unequal lengths
         // still make the two-list GetDataPoints return no points.
         if (DataPointXValueList.Count != DataPointYValueList.Count)
         {
            NumberOfPoints = Math.Min(DataPointXValueList.Count, DataPointYValueList.Count);
         }
         else
         {
            NumberOfPoints = DataPointXValueList.Count;
         }

         UpdateIsSingleDataCoordinate();
         return GetDataPoints(DataPointXValueList, DataPointYValueList);
      }

      public override void NotifyDataPointUpdated()
      {
         base.NotifyDataPointUpdated();
         // Re-evaluated after the base handling because an updated value can make the points stop
         // or start sharing one coordinate.
         UpdateIsSingleDataCoordinate();
      }

      /// <summary>
      /// Both axes must have exactly one distinct value; an axis with zero values (null list, no
      /// parsable entries or NumberOfPoints 0) keeps the flag false.
      /// </summary>
      private void UpdateIsSingleDataCoordinate()
      {
         var numberOfUniqueXValues = GetNumberOfUniqueValues(DataPointXValueList);
         if (GetNumberOfUniqueValues(DataPointYValueList) != 1 || numberOfUniqueXValues != 1)
         {
            IsPointingToASingleCoordinate = false;
            return;
         }

         IsPointingToASingleCoordinate = true;
      }

      private int GetNumberOfUniqueValues(ItemCollection<object> valueList)
      {
         if (valueList == null)
         {
            return 0;
         }

         // Only the first NumberOfPoints entries count, clamped to 0 and the list length:
         // NumberOfPoints 3 over 5 entries reads 3, NumberOfPoints 7 over 5 reads 5.
         var pointsToBeRead = valueList.ToList().GetRange(0, Math.Min(Math.Max(NumberOfPoints, 0), valueList.Count));
         var intList = new List<double>();
         foreach (var point in pointsToBeRead)
         {
            // Parameter points are judged by their current data rendered as text; a null or
            // unparsable value is skipped, not counted as a value.
            if (point is IParameterDataPoint parameterPoint)
            {
               if (parameterPoint.Value.Data != null)
               {
                  if (double.TryParse(parameterPoint.Value.Data.ToString(), out double coordinate))
                  {
                     intList.Add(coordinate);
                  }
               }

               continue;
            }

            // Plain entries are parsed from their text form; entries that are not numbers are
            // silently left out of the count.
            if (double.TryParse(point.ToString(), out double intPoint))
            {
               intList.Add(intPoint);
               continue;
            }
         }

         // Values are compared as doubles, so "2" and "2.0" count once: X entries 5, 5.0, 5 give
         // 1.
         return intList.Distinct().Count();
      }

      protected override ICollection<IDataPoint> GetEditableDataPoints()
      {
         return GetDataPoints(EditableDataPointXValueList, DataPointXValueList, EditableDataPointYValueList, DataPointYValueList);
      }

      /// <summary>
      /// Returns an empty collection for null, empty or unequal-length lists, so callers never get
      /// points from mismatched pairs.
      /// </summary>
      private ICollection<IDataPoint> GetDataPoints(ItemCollection<object> dataPointXValueList, ItemCollection<object> dataPointYValueList)
      {
         var dataPoints = new ItemCollection<IDataPoint>();
         if (dataPointXValueList == null || dataPointYValueList == null)
         {
            return dataPoints;
         }

         if (dataPointXValueList.Count <= 0 || dataPointYValueList.Count <= 0)
         {
            return dataPoints;
         }

         if (dataPointXValueList.Count != dataPointYValueList.Count)
         {
            return dataPoints;
         }

         for (var i = 0; i < dataPointXValueList.Count; i++)
         {
            // With 10 pairs and NumberOfPoints 4 the loop stops at index 4 and yields 4 points;
            // with NumberOfPoints 0 all 10 are built.
            if (NumberOfPoints > 0 && i == NumberOfPoints)
            {
               break;
            }

            var dataPoint = new DataPointViewModel(dataPointXValueList[i], dataPointYValueList[i], Logger);
            dataPoints.Add(dataPoint);
         }

         return dataPoints;
      }

      /// <summary>
      /// Length checks cover only the editable lists; the data lists are indexed by the same i, so
      /// they are expected to be at least as long.
      /// </summary>
      private ICollection<IDataPoint> GetDataPoints(ItemCollection<object> editableDataPointXValueList, ItemCollection<object> dataPointXValueList, ItemCollection<object> editableDataPointYValueList, ItemCollection<object> dataPointYValueList)
      {
         var dataPoints = new ItemCollection<IDataPoint>();
         if (editableDataPointXValueList == null || editableDataPointYValueList == null)
         {
            return dataPoints;
         }

         if (editableDataPointXValueList.Count <= 0 || editableDataPointYValueList.Count <= 0)
         {
            return dataPoints;
         }

         if (editableDataPointXValueList.Count != editableDataPointYValueList.Count)
         {
            return dataPoints;
         }

         for (var i = 0; i < editableDataPointXValueList.Count; i++)
         {
            if (NumberOfPoints > 0 && i == NumberOfPoints)
            {
               break;
            }

            // Links an edit to its data point: the editable parameter forwards value changes to
            // the matching data-point entry, and that entry reports updates back to this view
            // model.
            if (editableDataPointXValueList[i] is IParameterViewModel editableDataPointXValue && dataPointXValueList[i] is IDataPointParameterValueChangedCallback dataPointXDataChange)
            {
               editableDataPointXValue.DataPointParameterValueChangedCallback = dataPointXDataChange;
               ((IParameterDataPoint)dataPointXDataChange).DataPointUpdatedNotificationCallback = this;
            }

            if (editableDataPointYValueList[i] is IParameterViewModel editableDataPointYValue && dataPointYValueList[i] is IDataPointParameterValueChangedCallback dataPointYDataChange)
            {
               editableDataPointYValue.DataPointParameterValueChangedCallback = dataPointYDataChange;
               ((IParameterDataPoint)dataPointYDataChange).DataPointUpdatedNotificationCallback = this;
            }

            // Points are built from the editable entries, not the data entries, so the editable
            // view shows the parameters that take edits.
            var dataPoint = new DataPointViewModel(editableDataPointXValueList[i], editableDataPointYValueList[i], Logger);
            dataPoints.Add(dataPoint);
         }
         return dataPoints;
      }

      protected override async Task PostComposeAsync()
      {
         // The four lists are initialized concurrently; they are independent, and the editable
         // lists are handled separately in the update methods.
         await Task.WhenAll(
            InitializeParameterDataPointsAsync(KeyPointXValueList),
            InitializeParameterDataPointsAsync(KeyPointYValueList),
            InitializeParameterDataPointsAsync(DataPointYValueList),
            InitializeParameterDataPointsAsync(DataPointXValueList));
      }


      public override async Task UpdateWaveformDataAsync()
      {
         await base.UpdateWaveformDataAsync();
         // Subscriptions start only after the base update has finished, and all four lists are
         // awaited together.
         await Task.WhenAll(
            SubscribeParameterDataPointsAsync(KeyPointXValueList),
            SubscribeParameterDataPointsAsync(KeyPointYValueList),
            SubscribeParameterDataPointsAsync(DataPointYValueList),
            SubscribeParameterDataPointsAsync(DataPointXValueList));
      }

      public override async Task UpdateWaveformParametersAsync()
      {
         // Either successful init or successful refresh is enough here, unlike
         // InitAndSubscribeEditableDataAsync, which needs both.
         if (_isInitActionSuccess || _isRefreshActionSuccess )
         {
            await Task.WhenAll(
                  InitializeParameterDataPointsAsync(EditableDataPointXValueList),
                  InitializeParameterDataPointsAsync(EditableDataPointYValueList));

               // The cast holds because GetEditableDataPoints always returns an
               // ItemCollection<IDataPoint> instance, empty in the early-return cases.
               EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
               // Editable list should also be attached to the underlying event
               SubscribeParameterDataPointsAsync(EditableDataPointYValueList).FireAndForget();
               // Not awaited, so the method returns before the editable subscriptions finish and
               // their failures do not reach the caller.
               SubscribeParameterDataPointsAsync(EditableDataPointXValueList).FireAndForget();
         }
      }

      public override async Task InitAndSubscribeEditableDataAsync()
      {
         // Runs only when both init and refresh succeeded; otherwise the editable lists and
         // EditableDataPoints are left unchanged.
         if (_isInitActionSuccess && _isRefreshActionSuccess)
         {
            await Task.WhenAll(
               UpdateEditableDataPointXValueListAsync(),
               UpdateEditableDataPointYValueListAsync());

            var hasEditableXValues = EditableDataPointXValueList != null && EditableDataPointXValueList.Any();
            var hasEditableYValues = EditableDataPointYValueList != null && EditableDataPointYValueList.Any();
            // When only X values exist, Y becomes the same list object, so each editable point
            // uses one entry for both coordinates and both links in point building target the data
            // Y entry's callback.
            if (hasEditableXValues && !hasEditableYValues)
            {
               EditableDataPointYValueList = EditableDataPointXValueList;
            }
            await Task.WhenAll(
               InitializeParameterDataPointsAsync(EditableDataPointYValueList),
               InitializeParameterDataPointsAsync(EditableDataPointXValueList));

            // Built after initialization so each editable entry holds its initialized parameter
            // before being linked to its data-point entry.
            EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
            // Editable list should also be attached to the underlying event
            Task.WhenAll(
               SubscribeParameterDataPointsAsync(EditableDataPointYValueList),
               SubscribeParameterDataPointsAsync(EditableDataPointXValueList)).FireAndForget();
         }
      }
      #endregion
   }
}
