namespace Velledex.DeviceUI.UidRenderer.LayoutManager
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using Interfaces;
  using Velledex.CCS.Common.Logging.Interfaces;
  using Velledex.CCS.Common.Status;
  using Utilities.Common;
  using Utilities.Common.ViewModels;
  using DDSLog = Velledex.CCS.Common.Logging;
  using UIDLog = UidRenderer;

  /// <summary>
  /// The layout cell view model.
  /// </summary>
  public class CellViewModel : BaseViewModel, ICellViewModel
  {
    /// <summary>
    /// The application is all page or not
    /// </summary>
    private bool isAllPage;

    /// <summary>
    /// The logger
    /// </summary>
    private ILogger logger;

    /// <summary>
    /// The number of the row where this cell belongs to.
    /// </summary>
    private ushort cellRow;

    /// <summary>
    /// The sub cell number.
    /// </summary>
    /// <remarks>
    /// For a normal cell (not a sub cell), this value is null.
    /// </remarks>
    private ushort? subCellNumber;

    /// <summary>
    /// The number of the column where this cell belongs to.
    /// </summary>
    private ushort cellColumn;

    /// <summary>
    /// The state of the cell.
    /// </summary>
    private ItemState state;

    /// <summary>
    /// The status of the cell.
    /// </summary>
    private Status status;

    /// <summary>
    /// Whether this cell is selected for applying bulk edit or not.
    /// If true, a checkbox will appear for this control  and if this checkbox
    /// is checked, the bulk edit command can be applied to this control.
    /// </summary>
    private bool isForBulkEdit;

    /// <summary>
    /// A value indicating whether the cell is read only or not.
    /// </summary>
    private bool isReadOnly;

    /// <summary>
    /// The data source of this cell.
    /// </summary>
    private ViewDataSource view;

    /// <summary>
    /// Whether write as one pop up is allowed.
    /// </summary>
    private bool isWriteAsOnePopupAllowed;

    /// <summary>
    /// The number of columns that the cell spans horizontally.
    /// </summary>
    private ushort xSpanCount;

    /// <summary>
    /// The number of rows that the cell spans vertically.
    /// </summary>
    private ushort ySpanCount;

    /// <summary>
    /// The cell margin (expressed in pixel).
    /// </summary>
    private double margin;

    /// <summary>
    /// The cell gutter (expressed in pixel).
    /// </summary>
    private double gutter;

    /// <summary>
    /// The layout rule associated with this control.
    /// </summary>
    private ILayoutRule layoutRule;

    /// <summary>
    /// The sub row location of a sub cell.
    /// </summary>
    private ISubRowLocation subRowLocation;

    /// <summary>
    /// Whether the layout is a all page
    /// </summary>
    public bool IsAllPage
    {
      get
      {
        return this.isAllPage;
      }

      set
      {
        // Raises a change notification only when the value actually changes. The other setters in
        // this class notify nobody.
        this.RaiseAndSetIfChanged("IsAllPage", ref this.isAllPage, value);
      }
    }

    /// <summary>
    /// Gets or sets a list of cell filed.
    /// </summary>
    private List<ILayoutItem> fieldList = new List<ILayoutItem>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CellViewModel"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="layoutRule">The display rule.</param>
    private CellViewModel(ILogger logger, ILayoutRule layoutRule)
    {
      if (logger == null)
      {
        throw new ArgumentNullException("logger");
      }

      if (layoutRule == null)
      {
        throw new ArgumentNullException("layoutRule");
      }

      this.logger = logger;
      // Both public constructors chain here, so logger and layoutRule are never null once
      // construction finishes.
      this.LayoutRule = layoutRule;
      this.SubCellNumber = null;
      this.SubRowLocation = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CellViewModel"/> class.
    /// </summary>
    /// <param name="tabControl">A tab control view model.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="layoutRule">The display rule.</param>
    public CellViewModel(ITabControlViewModel tabControl, ILogger logger, ILayoutRule layoutRule)
            : this(logger, layoutRule)
    {
      if (tabControl == null)
      {
        throw new ArgumentNullException("tabControl");
      }

      // Replaces the list created by the field initializer, so the cell holds exactly this one tab
      // control.
      this.fieldList = new List<ILayoutItem> { tabControl };
      this.Margin = this.LayoutRule.CellMargin;
      this.Gutter = this.LayoutRule.CellGutter;
      // Margin and gutter are copied from the layout rule once here; assigning a new LayoutRule
      // later does not refresh them.
      this.StretchXSpanCount();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CellViewModel"/> class.
    /// </summary>
    /// <param name="items">The items.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="layoutRule">The display rule.</param>
    public CellViewModel(IEnumerable<ILayoutItem> items, ILogger logger, ILayoutRule layoutRule)
            : this(logger, layoutRule)
    {
      if (items == null)
      {
        throw new ArgumentNullException("items");
      }

      // Starts true and is cleared by the first item that is not a page container, so an empty
      // item list leaves the cell marked as all page.
      this.IsAllPage = true;
      this.fieldList = items.ToList();

      foreach (ILayoutItem layoutItem in this.fieldList)
      {
        if (!(layoutItem is IPageContainerViewModel))
        {
          this.IsAllPage = false;
          break;
        }
      }

      // StretchXSpanCount below overwrites this with the sum of the item heights, or 1 when there
      // are no items.
      this.YSpanCount = (ushort)1;
      this.Margin = this.LayoutRule.CellMargin;
      this.Gutter = this.LayoutRule.CellGutter;
      this.StretchXSpanCount();
    }

    #region New ICell interface properties
    /// <summary>
    /// Gets or sets the Cell Row.
    /// </summary>
    public ushort Row
    {
      get
      {
        return this.cellRow;
      }

      set
      {
        this.cellRow = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this cell is a subcell or not.
    /// It's a subcell if the sub cell number property has a value.
    /// </summary>
    public bool IsASubCell
    {
      get
      {
        // A sub cell is identified only by having a sub cell number. The constructors always start
        // with null, so a cell is a normal cell until a number is assigned.
        return this.SubCellNumber.HasValue;
      }
    }

    /// <summary>
    /// Gets or sets the sub cell number.
    /// </summary>
    public ushort? SubCellNumber
    {
      get
      {
        return this.subCellNumber;
      }

      set
      {
        this.subCellNumber = value;
      }
    }

    /// <summary>
    /// Gets or sets the Cell Column.
    /// </summary>
    public ushort Column
    {
      get
      {
        return this.cellColumn;
      }

      set
      {
        this.cellColumn = value;
      }
    }

    #endregion

    /// <summary>
    /// Gets or sets the item status.
    /// </summary>
    public ItemState State
    {
      get
      {
        return this.state;
      }

      set
      {
        this.state = value;
      }
    }

    /// <summary>
    /// Gets the status of the cell.
    /// </summary>
    public Status Status
    {
      get
      {
        return this.status;
      }

      private set
      {
        this.status = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this control is selected or not.
    /// </summary>
    public bool IsForBulkEdit
    {
      get
      {
        return this.isForBulkEdit;
      }

      set
      {
        this.isForBulkEdit = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the control is read only or not.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return this.isReadOnly;
      }

      set
      {
        this.isReadOnly = value;
      }
    }

    /// <summary>
    /// Gets or sets the data source.
    /// </summary>
    public ViewDataSource View
    {
      get
      {
        return this.view;
      }

      set
      {
        this.view = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether write as one pop up is allowed or not.
    /// </summary>
    public bool IsWriteAsOnePopupAllowed
    {
      get
      {
        return this.isWriteAsOnePopupAllowed;
      }

      set
      {
        this.isWriteAsOnePopupAllowed = value;
      }
    }

    /// <summary>
    /// Gets the number of columns that the cell spans horizontally.
    /// </summary>
    public ushort XSpanCount
    {
      get
      {
        return this.xSpanCount;
      }

      protected set
      {
        this.xSpanCount = value;
      }
    }

    /// <summary>
    /// Gets the number of rows that the cell spans vertically.
    /// </summary>
    public ushort YSpanCount
    {
      get
      {
        return this.ySpanCount;
      }

      private set
      {
        this.ySpanCount = value;
      }
    }

    /// <summary>
    /// Gets the cell margin (expressed in pixel).
    /// </summary>
    public double Margin
    {
      get
      {
        return this.margin;
      }

      private set
      {
        this.margin = value;
      }
    }

    /// <summary>
    /// Gets the cell gutter (expressed in pixel).
    /// </summary>
    public double Gutter
    {
      get
      {
        return this.gutter;
      }

      private set
      {
        this.gutter = value;
      }
    }

    /// <summary>
    /// Gets a list of cell filed.
    /// </summary>
    public List<ILayoutItem> FieldItemsList
    {
      get
      {
        return this.fieldList;
      }
    }

    /// <summary>
    /// Gets or sets the layout rule.
    /// </summary>
    public ILayoutRule LayoutRule
    {
      get
      {
        return this.layoutRule;
      }

      set
      {
        this.layoutRule = value;
      }
    }

    /// <summary>
    /// Gets the subrow location of a sub cell.
    /// </summary>
    public ISubRowLocation SubRowLocation
    {
      get
      {
        return this.subRowLocation;
      }

      set
      {
        this.subRowLocation = value;
      }
    }

    /// <summary>
    /// Calculate XSpanCount.
    /// </summary>
    private void StretchXSpanCount()
    {
      switch (this.fieldList.Count)
      {
        case 0:
          break;
        case 1:
          this.XSpanCount = (this.fieldList[0].XSpanCount);
          break;
        default:
          // With two or more items the width is the widest item's XSpanCount; the sort only finds
          // that maximum, so item order in fieldList is unchanged. Example: items spanning 1, 3
          // and 2 columns give a cell 3 columns wide.
          this.XSpanCount = this.fieldList.OrderByDescending(item => item.XSpanCount).ToList().First().XSpanCount;
          break;
      }

      // An empty item list falls through the switch without setting a width, so here the cell is
      // forced to 1 x 1 and never has a zero span.
      if (this.fieldList.Count < 1)
      {
        this.XSpanCount = 1;
        this.YSpanCount = 1;
      }
      else
      {
        // Items are stacked vertically, so the height is the sum of item heights. Example: items
        // spanning 1, 2 and 1 rows give YSpanCount 4. The sum is cast to ushort without a range
        // check.
        this.YSpanCount = (ushort)this.fieldList.Sum(item => item.YSpanCount);
      }
    }

    /// <summary>
    /// The dispose implementation, let user call to free the resource.
    /// </summary>
    /// <param name="isDispose">true not call fininalizer, false call finalizer.</param>
    private void Dispose(bool isDispose)
    {
      if (isDispose)
      {
        try
        {
          if (this.fieldList != null)
          {
            // Only tab controls are disposed; other items are just dropped from the list. ToList
            // takes a snapshot before the disposals run.
            this.fieldList.OfType<ITabControlViewModel>().ToList().ForEach(item => item.Dispose());
            this.fieldList.Clear();
          }

          // After this FieldItemsList returns null, and calling UpdateCellFieldContent throws
          // because it clears the current list first.
          this.fieldList = null;
          this.Status = null;
          this.SubRowLocation = null;
        }
        catch (Exception ex)
        {
          var logEntry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry("An exception occurred while process the Dispose(...)  for CellViewModel!", new List<string> { "UidRenderer" }, TraceEventType.Error);
          logEntry.ExtendedProperties.Add("Exception", ex);
          this.logger.Log(logEntry);
        }
      }
    }

    #region IDisposable Implementation
    /// <summary>
    /// The dispose implementation, let user call to free the resource.
    /// </summary>
    public virtual void Dispose()
    {
      // There is no finalizer, so the false branch of Dispose(bool) is never taken from this
      // class.
      this.Dispose(true);
    }
    #endregion

    /// <summary>
    /// Update cell layour rule 
    /// </summary>
    public void UpdateErrorLayoutRule()
    {
    }

    /// <summary>
    /// Update cell filed content for dynamic tab control update
    /// And by OLM opertion to add new cell by cell copy.
    /// </summary>
    /// <param name="fieldList">The field list.</param>
    public void UpdateCellFieldContent(List<ILayoutItem> fieldList)
    {
      // The previous items are cleared but not disposed; callers that replace tab controls must
      // dispose them themselves.
      this.fieldList.Clear();
      this.fieldList.TrimExcess();

      // A copy is taken, so later changes to the caller's list do not affect this cell. A null
      // argument throws here, after the old items are already cleared.
      this.fieldList = fieldList.ToList();
      // The spans are recalculated from the new items. Margin, gutter and position stay as they
      // were.
      this.StretchXSpanCount();
    }

    /// <summary>
    /// Update cell filed content for dynamic tab control update
    /// And by OLM opertion to add new cell by cell copy.
    /// </summary>
    /// <param name="tabControl">The tab control</param>
    public void UpdateCellFieldContent(ITabControlViewModel tabControl)
    {
      this.fieldList.Clear();
      this.fieldList.TrimExcess();
      // A null tabControl is not rejected here, unlike in the constructor.
      this.fieldList = new List<ILayoutItem> { tabControl };
      this.StretchXSpanCount();
    }
  }
}
