/*
 * Turns a bound collection of vector view models into a collection of DataRowViewModel rows for a
 * grid, either transposed or copied one vector per row, depending on the first vector's
 * orientation. Convert returns null when the input isn't an
 * ObservableCollection<IVectorViewModel>, is empty, or starts with a null vector. ConvertBack
 * hands the value back unchanged.
 */
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Vector;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Grid;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class GridVectorToGridColumnConverter : ConverterMarkupExtension<GridVectorToGridColumnConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<DataRowViewModel> columns = null;
            var valueList = value as ObservableCollection<IVectorViewModel>;
            if (valueList != null)
            {
                if (valueList.Count > 0)
                {
                    var firstVector = valueList.FirstOrDefault();
                    if (firstVector != null)
                    {
                        columns = new ObservableCollection<DataRowViewModel>();
                        // Any orientation other than the enum's default value makes each vector a
                        // column, so the data is transposed and row i gathers element i from every
                        // vector; for example, vectors [a,b,c] and [d,e,f] become three rows
                        // [a,d], [b,e], [c,f].
                        if (firstVector.ContainedInOrientation != default(Velledex.CCS.Common.Data.OrientationEnum))
                        {
                            //every column should have the same rows count    
                            var colVectorCount = firstVector.ValueList.Count;
                            for (int i = 0; i < colVectorCount; i++)
                            {
                                var colVector = new DataRowViewModel();
                                var colList = new System.Collections.Generic.List<object>();
                                for (int j = 0; j < valueList.Count; j++)
                                {
                                    // The number of rows comes from the first vector, so every
                                    // later vector is read at positions 0 up to the first vector's
                                    // count minus one.
                                    colList.Add(valueList[j].ValueList[i]);
                                }
                                colVector.SetData(colList);
                                columns.Add(colVector);
                            }
                        }
                        else
                        {
                            // With the default orientation each vector already is a row, so its
                            // values are copied in order into one DataRowViewModel; two vectors of
                            // three values give two rows of three.
                            for (int i = 0; i < valueList.Count; i++)
                            {
                                var rowVector = new DataRowViewModel();
                                var rowList = new System.Collections.Generic.List<object>();
                                for (int j = 0; j < valueList[i].ValueList.Count; j++)
                                {
                                    rowList.Add(valueList[i].ValueList[j]);
                                }
                                rowVector.SetData(rowList);
                                columns.Add(rowVector);
                            }
                        }
                    }
                }
            }
            return columns;
        }


        public override object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
