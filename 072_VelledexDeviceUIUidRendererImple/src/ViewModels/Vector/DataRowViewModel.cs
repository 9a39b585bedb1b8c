using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Vector
{
    /// <summary>
    /// One row of a grid as shown: the values of the row's cells, in column order.
    /// </summary>
    public class DataRowViewModel
    {
        /// <summary>The values of the row's cells.</summary>
        public ObservableCollection<object> Data { get; } = new ObservableCollection<object>();

        /// <summary>Takes the row's values, replacing those it held.</summary>
        public void SetData(IEnumerable<object> values)
        {
            Data.Clear();
            foreach (var value in values)
            {
                Data.Add(value);
            }
        }
    }
}
