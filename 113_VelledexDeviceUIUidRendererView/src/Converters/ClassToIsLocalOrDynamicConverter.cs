/*
 * Works out from three multi-binding values whether an item counts as local or dynamic. A true
 * third value forces false. A handling value without the Write flag gives true at once. Otherwise
 * the class flags decide. Any exception is swallowed and returns false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ClassToIsLocalOrDynamicConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            try
            {
                if(values == null)
                    return result;

                // An array shorter than three items, or a non-bool third item, throws here, and
                // the catch below turns that into false.
                if(values[2] != DependencyProperty.UnsetValue)
                {
                    if((bool)values[2])
                        return result;
                }

                // For these, the editors (AttributeEditor, CommandValue) have their own visibility control. Should avoid the
                // binding error associated with trying to convert a non-ClassEnum type to one.
                if(values[0] != DependencyProperty.UnsetValue && values[0] is AttributeHandlingEnum)
                    result = (((AttributeHandlingEnum)values[0]) & AttributeHandlingEnum.Write) == 0;

                if(result)
                    return result;

                if(values[1] == DependencyProperty.UnsetValue || !(values[1] is ClassEnum))
                    return result;

                // Either the local bit or the dynamic bit is enough to make the result true.
                result = (((ClassEnum)values[1]) & ClassEnum.eddwrapperAttributeClassLocal) != 0 || (((ClassEnum)values[1]) & ClassEnum.Dynamic) != 0;
            }
            catch(Exception)
            {
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
