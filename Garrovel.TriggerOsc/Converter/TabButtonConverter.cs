/*
 * Multi-binding converter that picks a button template: value[0] is the selected index and
 * value[1] is the UserControl whose resources hold "SelectButton" and "NoSelectButton".
 */
using System;
using System.Windows.Controls;

namespace Garrovel.TriggerOsc.Converter
{
    /// <summary>
    /// 根据选中的索引返回对应的按钮模板资源
    /// </summary>
    public class TabButtonConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// C#转XAML
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var container = value[1] as UserControl;
            // Index and parameter are compared as text, so selected index 2 with
            // ConverterParameter "2" returns SelectButton. value[0] must be a boxed int.
            // ConvertBack throws, so only one-way binding works.
            if (((int)value[0]).ToString() == parameter.ToString())
            {
                return container.Resources["SelectButton"];
            }
            else
            {
                return container.Resources["NoSelectButton"];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
