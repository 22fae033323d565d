using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Garrovel.UILibrary
{
    public static class UIUtility
    {
        /// <summary>
        /// The element itself or its nearest ancestor of type T (visual tree; content elements
        /// such as a Run go up through their logical parent), or null. T has no DependencyObject
        /// constraint: that would make the class, and its value conversions, load only with WPF.
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj)
        {
            while (obj != null && !(obj is T))
            {
                obj = obj is Visual || obj is Visual3D ? VisualTreeHelper.GetParent(obj) : LogicalTreeHelper.GetParent(obj);
            }
            return (T)(object)obj;
        }

        public static T FindAncestor<T>(DependencyObject obj)
        {
            return GetParentObject<T>(obj);
        }

        /// <summary>
        /// After an upload, takes each row's shown value again into the compare row of its
        /// address, on the sides that read the running value.
        /// </summary>
        public static void TakeRunningValues(IEnumerable<Variable> rows, List<ParameterCompareModel> compareResult, bool first, bool second)
        {
            foreach (Variable v in rows)
            {
                ParameterCompareModel compare = compareResult.Find(f => f.Address.Equals(v.Address));
                if (compare == null) continue;
                v.ShowValue = v.ShowValueConvert(false);
                if (first) compare.CompareValue1 = v.ShowValue;
                if (second) compare.CompareValue2 = v.ShowValue;
            }
        }

        /// <summary>
        /// The factory value as the parameter shows it.
        /// </summary>
        public static string ConvertFactoryValue(this Parameter parameter)
        {
            return double.TryParse(parameter.DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? Variable.ConvertToShowValue(parameter, value) : parameter.DefaultValue;
        }

        public static string ConvertToHexadecimal(uint value)
        {
            return "0x" + value.ToString("X4");
        }
    }
}
