/*
 * Stores a drive model's tag, version and a list of parameter records in one of three formats,
 * chosen by the file extension compared case-insensitively. Save writes and Load reads the same
 * layout for each format, so a file is read back in the format it was saved in. Load treats any
 * extension other than .json and .xlsx as the binary layout.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ClosedXML.Excel;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// A parameter file: the drive model it was taken from and the variables' values, as JSON
    /// (.json), an Excel sheet (.xlsx) or binary (any other extension, e.g. .dat).
    /// </summary>
    internal class VariableFile
    {
        /// <summary>
        /// One parameter: its id, its address, its numeric value and, for a string parameter, its
        /// text.
        /// </summary>
        public class Record
        {
            public string Id { get; set; }
            public uint Address { get; set; }
            public double Value { get; set; }
            public string StringValue { get; set; }
        }

        public string ElectronicTag { get; set; }
        public string Version { get; set; }
        public List<Record> Variables { get; set; } = new List<Record>();

        public void Save(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".json":
                    File.WriteAllText(fileName, JsonSerializer.Serialize(this));
                    break;
                // Row 1 holds the tag and version in columns 1 and 2. From row 2 on, each record
                // takes one row, with id, address, value and text in columns 1 to 4.
                case ".xlsx":
                    using (var workbook = new XLWorkbook())
                    {
                        var sheet = workbook.AddWorksheet("Parameters");
                        sheet.Cell(1, 1).Value = this.ElectronicTag;
                        sheet.Cell(1, 2).Value = this.Version;
                        for (var i = 0; i < this.Variables.Count; i++)
                        {
                            var record = this.Variables[i];
                            sheet.Cell(i + 2, 1).Value = record.Id;
                            sheet.Cell(i + 2, 2).Value = record.Address;
                            sheet.Cell(i + 2, 3).Value = record.Value;
                            sheet.Cell(i + 2, 4).Value = record.StringValue;
                        }
                        workbook.SaveAs(fileName);
                    }
                    break;
                default:
                    // Length-prefixed strings, a 32-bit record count, then per record the id, a
                    // 32-bit address, a 64-bit double and the text. A null tag, version or text is
                    // written as an empty string and so loads as empty.
                    using (var writer = new BinaryWriter(File.Create(fileName)))
                    {
                        writer.Write(this.ElectronicTag ?? string.Empty);
                        writer.Write(this.Version ?? string.Empty);
                        writer.Write(this.Variables.Count);
                        foreach (var record in this.Variables)
                        {
                            writer.Write(record.Id);
                            writer.Write(record.Address);
                            writer.Write(record.Value);
                            writer.Write(record.StringValue ?? string.Empty);
                        }
                    }
                    break;
            }
        }

        public static VariableFile Load(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".json":
                    return JsonSerializer.Deserialize<VariableFile>(File.ReadAllText(fileName));
                case ".xlsx":
                    using (var workbook = new XLWorkbook(fileName))
                    {
                        var sheet = workbook.Worksheet(1);
                        // Records are read from every used row after the first, and the address
                        // cell is read as a number and cast to uint.
                        return new VariableFile
                        {
                            ElectronicTag = sheet.Cell(1, 1).GetString(),
                            Version = sheet.Cell(1, 2).GetString(),
                            Variables = sheet.RowsUsed().Skip(1).Select(r => new Record
                            {
                                Id = r.Cell(1).GetString(),
                                Address = (uint)r.Cell(2).GetDouble(),
                                Value = r.Cell(3).GetDouble(),
                                StringValue = r.Cell(4).GetString(),
                            }).ToList(),
                        };
                    }
                default:
                    using (var reader = new BinaryReader(File.OpenRead(fileName)))
                    {
                        var file = new VariableFile { ElectronicTag = reader.ReadString(), Version = reader.ReadString() };
                        // The count decides how many records follow, and each record's fields are
                        // read in the order Save wrote them.
                        var count = reader.ReadInt32();
                        for (var i = 0; i < count; i++)
                        {
                            file.Variables.Add(new Record { Id = reader.ReadString(), Address = reader.ReadUInt32(), Value = reader.ReadDouble(), StringValue = reader.ReadString() });
                        }
                        return file;
                    }
            }
        }
    }
}
