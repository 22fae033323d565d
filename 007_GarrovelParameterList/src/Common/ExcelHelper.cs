using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Garrovel.ParameterList.Model;

namespace Garrovel.ParameterList.Common
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Writes the compare rows as comma-separated text: a header line, then one line a row.
        /// </summary>
        public static void ExportToCSV(string fileName, List<ParameterCompareModel> list)
        {
            var lines = new List<string> { "Address,Code1,Name1,Value1,Code2,Name2,Value2,Unit,Minimum,Maximum,DefaultValue,Precision" };
            lines.AddRange(list.Select(m => string.Join(",", new object[] { m.Address, m.ParameterCode1, m.ParameterName1, m.CompareValue1,
                m.ParameterCode2, m.ParameterName2, m.CompareValue2, m.Unit, m.Minimum, m.Maximum, m.DefaultValue, m.Precision }.Select(Field))));
            File.WriteAllLines(fileName, lines);
        }

        private static string Field(object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
