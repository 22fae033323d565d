using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Garrovel.CommonLibrary
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Writes the rows to an Excel sheet: a header row of the property names, then one row
        /// per item with its public properties.
        /// </summary>
        public static void ExportToCSV<T>(string fileName, List<T> rows)
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Sheet1");
                for (var column = 0; column < properties.Length; column++)
                {
                    sheet.Cell(1, column + 1).Value = properties[column].Name;
                    for (var row = 0; row < rows.Count; row++)
                    {
                        sheet.Cell(row + 2, column + 1).Value = properties[column].GetValue(rows[row])?.ToString();
                    }
                }
                workbook.SaveAs(fileName);
            }
        }
    }
}
