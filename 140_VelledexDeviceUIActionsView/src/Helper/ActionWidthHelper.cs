using System;
using System.Windows;
using System.Windows.Data;
using Velledex.DeviceUI.Actions.Interfaces;

namespace Velledex.DeviceUI.Actions.View.Helper
{
    /// <summary>
    /// Attached-property helper that sizes an element to the request it shows; any value that is
    /// not an IUidRequest gets a fixed width of 450.
    /// </summary>
    public class ActionWidthHelper
    {
        #region Property ResponseObject

        public static DependencyProperty ResponseObjectProperty
            = DependencyProperty.RegisterAttached(
                "ResponseObject",
                typeof(object), typeof(ActionWidthHelper),
            new PropertyMetadata(OnResponseObjectChanged));

        public static void SetResponseObject(DependencyObject d, object value)
        {
            d.SetValue(ResponseObjectProperty, value);
        }

        #endregion Property ResponseObject

        private static void OnResponseObjectChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Clearing the property leaves the last width or binding in place.
            if (e.NewValue == DependencyProperty.UnsetValue)
                return;

            // Only a FrameworkElement has a Width to size; other targets are ignored.
            if (d is not FrameworkElement element)
                return;

            //Width
            if (e.NewValue is IUidRequest request)
            {
                // Width is bound to the renderer's MaxWidth rather than copied from it once.
                var binding = CreateBinding(request.Renderer, nameof(FrameworkElement.MaxWidth));
                element.SetBinding(FrameworkElement.WidthProperty, binding);
            }
            else
            {
                // Assigning a local value removes any width binding set by an earlier request.
                element.Width = 450;
            }
        }

        /// <summary>
        /// Create a Binding with an optional converter
        /// </summary>
        private static Binding CreateBinding(object mSource, string mPath, IValueConverter? mConverter = null)
        {
            var binding = new Binding
            {
                Source = mSource,
                Path = new PropertyPath(mPath),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            if (mConverter != null)
                binding.Converter = mConverter;

            return binding;
        }
    }

    public static class CommonConverter
    {
        /// <summary>
        /// Converts value to targetType where possible and otherwise returns it unchanged;
        /// conversion failures are swallowed, not thrown.
        /// </summary>
        public static object? ConvertToTargetType(object value, Type targetType)
        {
            object? returnValue = null;

            var setValue = value;
            var targetTypeCode = Type.GetTypeCode(targetType);

            try
            {
                // If target type is generic like Nullable<T>, differentiate it from other generic e.g List<int>
                if (targetType.IsGenericType)
                {
                    // This is the case when target type = Nullable<T>
                    if (targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // underlying type of Nullable<T>
                        var valueType = Nullable.GetUnderlyingType(targetType);

                        // Recurses on the underlying type, so "5" to int? yields a boxed int 5.
                        returnValue = ConvertToTargetType(value, valueType);
                    }
                    else
                    {
                        returnValue = setValue;
                    }
                }
                // typeCode object means value is complex class type e.g User etc. Can't convert such type simply, that's why returning it as it is.
                // For these cases value is already set with actual value so just return it
                else if (targetTypeCode != TypeCode.Object)
                {
                    // Uses the current culture, so "1.5" to double depends on its decimal
                    // separator; null to a value type throws and ends in the catch, returning
                    // null.
                    setValue = Convert.ChangeType(value, targetType);
                    returnValue = setValue;
                }
                else
                {
                    returnValue = setValue;
                }
            }
            catch (Exception)
            {
                // On failure, e.g. "abc" to int, the original value comes back unconverted.
                returnValue = setValue;
            }

            return returnValue;
        }
    }
}
