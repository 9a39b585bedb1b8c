/*
 * Shared binding factory for the helpers. It binds a property path on an explicit source, updates
 * the source on each property change, and attaches a converter only when one is given.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class HelperBase
    {
        protected static Binding CreateBinding(object source, string path, IValueConverter converter = null)
        {
            Binding b = new Binding();
            b.Source = source;
            b.Path = new PropertyPath(path);
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            if (converter != null)
                b.Converter = converter;
            return b;
        }
    }
}
