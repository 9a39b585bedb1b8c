/*
 * Builds the read-only value rows of a ListView from an attached SourceList property. Setting
 * SourceList runs OnSourceListChanged, which rebuilds the ListView's items with one row per
 * arithmetic parameter of each data source. Each row gets a template from GetDataTemplate, which
 * is assembled from the two factory helpers: a colored square indicator followed by text blocks
 * for the label, the formatted value and optional units. Most bindings use sources captured when
 * the template is built; the value and units follow the Data property of their objects.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using Velledex.Utilities.Common;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
  public class NonTrendingLabelHelper
  {
    /// <summary>
    /// The callback fires only when the property value itself changes, so items added later to the
    /// same collection do not rebuild the list, because no collection event is handled.
    /// </summary>
    public static DependencyProperty SourceListProperty =
       DependencyProperty.RegisterAttached("SourceList", typeof(ObservableCollection<ISourceViewModel>), typeof(NonTrendingLabelHelper), new PropertyMetadata(OnSourceListChanged));

    public static void SetSourceList(DependencyObject d, ObservableCollection<ISourceViewModel> m)
    {
      d.SetValue(SourceListProperty, m);
    }

    /// <summary>
    /// Does nothing unless the new value is non-null and the target is a ListView. Any exception is
    /// logged with a fixed message and swallowed, so rows added before the failure stay in the
    /// list.
    /// </summary>
    private static void OnSourceListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        if (e.NewValue != null)
        {
          ObservableCollection<ISourceViewModel> sourceList = (ObservableCollection<ISourceViewModel>)e.NewValue;
          var listbox = d as ListView;
          if (listbox != null)
          {
            // Clearing first makes a new collection replace the rows rather than add to them.
            listbox.Items.Clear();
            foreach (var item in sourceList)
            {
              // Only sources for which IsData holds and that have a Parameters list produce rows.
              if (item.IsData())
              {
                if (item.Parameters != null)
                {
                  bool multipleParams = item.Parameters.Count >= 1;
                  foreach (IArithmeticParameterViewModel data in item.Parameters)
                  {
                    ListViewItem listViewItem = new ListViewItem();
                    var dataTemplate = GetDataTemplate(data, item, multipleParams, listbox);
                    listViewItem.ContentTemplate = dataTemplate;
                    // Rows are display-only: with hit testing off they can't be selected or
                    // clicked.
                    listViewItem.IsHitTestVisible = false;
                    listViewItem.HorizontalContentAlignment = HorizontalAlignment.Center;
                    listbox.Items.Add(listViewItem);
                  }
                }
              }
            }
          }

        }
      }
      catch (Exception)
      {
        UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("NonTrendingLabelHelper:OnSourceListChanged", System.Diagnostics.TraceEventType.Error));
      }
    }

    /// <summary>
    /// Builds a grid holding a centered horizontal stack of indicator square, optional label, value
    /// and optional units, in that order. myListView must be non-null, since the text factory looks
    /// up a style through it.
    /// </summary>
    private static DataTemplate GetDataTemplate(IArithmeticParameterViewModel DisplayParameter, ISourceViewModel source, bool multipleParams = true, ListView myListView = null)
    {
      //Set dataTemplate             
      string labelDesc;
      DataTemplate dataTemplate = new DataTemplate();
      var gridFactory = new FrameworkElementFactory(typeof(Grid));
      gridFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
      var stackPanelFactory = new FrameworkElementFactory(typeof(StackPanel));
      stackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
      stackPanelFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      stackPanelFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);                  

      var rectangleFactory = CreateDisplayParamIndicatorFactory(DisplayParameter);
      stackPanelFactory.AppendChild(rectangleFactory);

      labelDesc = DisplayParameter.Label;
      // A label counts only if it has a non-whitespace character: "  " reduces to "" and the label
      // is skipped, while a null Label throws and the caller logs it.
      if (multipleParams && Regex.Replace(labelDesc, @"\s*", "") != "")
      {
        var labelLabelBinding = new Binding();
        if (DisplayParameter.LegendLabel != null)
        {
          // LegendLabel takes precedence over Label. With no Path the string itself is shown, so
          // "Flow" renders as "Flow : ".
          labelLabelBinding.Source = DisplayParameter.LegendLabel;
        }
        else
        {
          labelLabelBinding.Source = DisplayParameter.Label;
        }
        labelLabelBinding.StringFormat = "{0} : ";
        var labelLabelFactory = CreateParameterTextBlockFactory(DisplayParameter, myListView, true);
        labelLabelFactory.SetBinding(TextBlock.TextProperty, labelLabelBinding);
        stackPanelFactory.AppendChild(labelLabelFactory);
      }

      // With a single parameter, the source's label is shown instead of the parameter's own label.
      if (!multipleParams && Regex.Replace(labelDesc, @"\s*", "") != "")
      {
        var sourceLabelBinding = new Binding();
        sourceLabelBinding.Source = source.Label;
        sourceLabelBinding.StringFormat = "{0} : ";
        var sourceLabelFactory = CreateParameterTextBlockFactory(DisplayParameter, myListView, true);
        sourceLabelFactory.SetBinding(TextBlock.TextProperty, sourceLabelBinding);
        stackPanelFactory.AppendChild(sourceLabelFactory);
      }

      var valueBinding = new Binding();
      valueBinding.Source = DisplayParameter.Value;
      // Binding to the Data property of the Value object lets the text follow that property
      // instead of showing a fixed snapshot.
      valueBinding.Path = new PropertyPath("Data");

      //Build StringFormat to bind value and mask format type
      string strFormat = "{0:" + DisplayParameter.DisplayMaskFormat + "}";
      // The mask is spliced into a composite format: mask "F2" gives "{0:F2}", so 3.14159 shows as
      // "3.14".
      valueBinding.StringFormat = strFormat;

      var valueFactory = CreateParameterTextBlockFactory(DisplayParameter, myListView, true);
      valueFactory.SetBinding(TextBlock.TextProperty, valueBinding);
      stackPanelFactory.AppendChild(valueFactory);

      if (DisplayParameter.DisplayUnits)
      {
        var unitBinding = new Binding();
        unitBinding.Source = DisplayParameter.Units;
        unitBinding.Path = new PropertyPath("Data");

        unitBinding.StringFormat = " {0}";

        // Only the units pass label false, so only they take the parameter's own Color; the label
        // and value texts use the fixed color.
        var unitFactory = CreateParameterTextBlockFactory(DisplayParameter, myListView, false);
        unitFactory.SetBinding(TextBlock.TextProperty, unitBinding);
        stackPanelFactory.AppendChild(unitFactory);
      }

      gridFactory.AppendChild(stackPanelFactory);
      dataTemplate.VisualTree = gridFactory;
      return dataTemplate;
    }

    /// <summary>
    /// Returns a centered, transparent TextBlock factory styled with TextBlockAsLabelStyle from
    /// myListView's resources; if that resource is not found, Style is set to null.
    /// </summary>
    private static FrameworkElementFactory CreateParameterTextBlockFactory(IArithmeticParameterViewModel DisplayParameter = null, ListView myListView = null, bool label = false)
    {
      FrameworkElementFactory txtFactory;
      txtFactory = new FrameworkElementFactory(typeof(TextBlock));
      txtFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
      txtFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      txtFactory.SetValue(TextBlock.BackgroundProperty, Brushes.Transparent);
      var styleTextBlock = myListView.TryFindResource("TextBlockAsLabelStyle") as Style;      
      txtFactory.SetValue(FrameworkElement.StyleProperty, styleTextBlock);      
      txtFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));

      if (!label)
      {
        var colorsBinding = new Binding();
        colorsBinding.Source = DisplayParameter.Color;
        colorsBinding.Converter = new UintToBrushConverter();
        txtFactory.SetBinding(TextBlock.ForegroundProperty, colorsBinding);
      }
      else
      {
        // For label
        var colorsBinding = new System.Windows.Data.Binding();
        // Label-mode text binds the converter to the constant 0 instead of to a parameter color.
        colorsBinding.Source = 0;
        colorsBinding.Converter = new UintToBrushConverter();
        txtFactory.SetBinding(TextBlock.ForegroundProperty, colorsBinding);
      }
      return txtFactory;
    }

    /// <summary>
    /// Builds a 9x9 square with 5-unit side margins, filled with the parameter's Color converted to
    /// a brush; the color is read once, when the factory is built.
    /// </summary>
    private static FrameworkElementFactory CreateDisplayParamIndicatorFactory(IArithmeticParameterViewModel DisplayParameter = null)
    {
      double height;
      double width;
      width = 9;
      height = 9;
      
      // get factory to create rectangle
      var rectangleFactory = new FrameworkElementFactory(typeof(Rectangle));
      rectangleFactory.SetValue(FrameworkElement.HeightProperty, height);
      rectangleFactory.SetValue(FrameworkElement.WidthProperty, width);
      rectangleFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(5, 0, 5, 0));
      rectangleFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
      rectangleFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

      var colorsBinding = new Binding();
      colorsBinding.Source = DisplayParameter.Color;
      colorsBinding.Converter = new UintToBrushConverter();
      rectangleFactory.SetBinding(Rectangle.FillProperty, colorsBinding);

      return rectangleFactory;
    }
  }
}
