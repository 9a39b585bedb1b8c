namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Returns true if the MenuItemViewModel content is a UidRenderer.Interfaces.IMenuContainerViewModel.
    /// Used to cause the Menu to display the parent header item.
    /// </summary>
    public class MenuItemViewModelToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Returns true if the MenuItemViewModel content is a IMenuContainerViewModel, hence the Menu will
        /// display the header as the object has a MenuText property by implementing the IMenuContainerViewModel.
        /// </summary>
        /// <param name="value">The MenuItemViewModel content</param>
        /// <param name="targetType">Bool</param>
        /// <param name="parameter">null</param>
        /// <param name="culture">The culture</param>
        /// <returns>True if the content is a IMenuContainerViewModel</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or any object that does not implement IMenuContainerViewModel, gives false.
            return value is IMenuContainerViewModel;
        }

        /// <summary>
        /// Throws, so this converter must only be used in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
