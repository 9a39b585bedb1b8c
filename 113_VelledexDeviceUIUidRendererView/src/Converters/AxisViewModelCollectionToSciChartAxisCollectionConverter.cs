/*
 * Builds a SciChart AxisCollection from four bound values: axis scaling entries, axis view models,
 * and width and height enums. Each view model is matched by Id to a scaling entry and handed, with
 * the sizes, to AxisViewModelToSciChartAxisConverter with major ticks on. Models with no matching
 * entry, or whose conversion gives no axis, are left out. Errors are logged through the service
 * locator, and the axes added before the failure are returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;

using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs;

using SciChart.Charting.Model;
using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class AxisViewModelCollectionToSciChartAxisCollectionConverter : MultiBindingConverterMarkupExtension<AxisViewModelCollectionToSciChartAxisCollectionConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AxisCollection axisCollection = null;
            HeightAndWidthEnum width = HeightAndWidthEnum.UNDEFINED;
            HeightAndWidthEnum height = HeightAndWidthEnum.UNDEFINED;

            // Get the collection of axis view models.
            ObservableCollection<AxisScalingInfo> axisList = values[0] as ObservableCollection<AxisScalingInfo>;

            // Get the collection of axis from which is used to create the collection of axes for the graph.
            IEnumerable<IAxisViewModel> viewModelAxisCollection = values[1] as IEnumerable<IAxisViewModel>;

            // Sizes are read only when the view model list is present; an unset slot leaves them
            // UNDEFINED, and a non-enum value fails this cast outside the try.
            if (values[2] != DependencyProperty.UnsetValue && viewModelAxisCollection != null)
            {
                width = (HeightAndWidthEnum)values[2];
            }

            if (values[3] != DependencyProperty.UnsetValue && viewModelAxisCollection != null)
            {
                height = (HeightAndWidthEnum)values[3];
            }

            // Created before the try so the catch can return the partly built collection; a
            // missing view model list yields an empty one.
            axisCollection = new AxisCollection();

            try
            {
                if (viewModelAxisCollection != null)
                {
                    AxisViewModelToSciChartAxisConverter axisConverter = new AxisViewModelToSciChartAxisConverter();

                    foreach (IAxisViewModel axisViewModel in viewModelAxisCollection.ToList())
                    {
                        // A null axisList makes this throw once any view model is present, ending
                        // in the catch; only the first entry with a matching AxisId is used.
                        AxisScalingInfo axisScalingInfo = axisList.Where(axis => axis.AxisId == axisViewModel.Id).FirstOrDefault();
                        if (axisScalingInfo != null)
                        {
                            // The trailing true turns major ticks on; the culture argument is
                            // ignored by that converter.
                            var axis = axisConverter.Convert(new object[] { axisScalingInfo.Scaling, axisViewModel, width, height, true }, typeof(AxisBase), null, CultureInfo.InvariantCulture) as IAxis;
                            if (axis != null)
                            {
                                axisCollection.Add(axis);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionLogEntry = new ValueConvertersLogEntry("An exception was encountered while converting AxisViewModel Collection.", new System.Collections.Generic.List<string> { "AxisViewModelCollectionToSciChartAxisCollectionConverter" }, TraceEventType.Error);
                exceptionLogEntry.ExtendedProperties.Add("Exception", exception);
                UidRendererServiceLocator.Instance.Logger.Log(exceptionLogEntry);

                return axisCollection;
            }

            return axisCollection;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
