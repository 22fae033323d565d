/*
 * Reads and writes the recorder's binary index file and its data files with BinaryReader and
 * BinaryWriter. Save writes the int value of FileType.ContinuousData first and Load checks it
 * before any other field; index and data files share that same marker. An index holds a count
 * followed by that many entries; a data file holds an electronic tag, an interval and two
 * length-prefixed arrays. The field order of each reader must match its writer exactly, since
 * nothing else delimits the fields.
 */
using Garrovel.ProjectData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// An entry of the index file: a recording and the data file, relative to the index, holding it.
    /// </summary>
    internal class FileIndexItem
    {
        public int Id { get; set; }
        public DateTime Time { get; set; }
        public int SamplingCount { get; set; }
        public int SamplingInterval { get; set; }
        public string FilePath { get; set; }
    }

    internal class FileIndexInfo
    {
        public List<FileIndexItem> Items { get; set; } = new List<FileIndexItem>();
    }

    /// <summary>
    /// Reads and writes the binary index and data files; each starts with its FileType.
    /// </summary>
    internal static class FileIndexHelper
    {
        /// <summary>
        /// Null when the file is missing or is no continuous-data index.
        /// </summary>
        public static FileIndexInfo LoadFileIndexFile(string indexPath)
        {
            return Load(indexPath, reader =>
            {
                var info = new FileIndexInfo();
                // A count of zero or less gives an empty index; entries are read in the order
                // SaveFileIndexFile writes them.
                for (var count = reader.ReadInt32(); count > 0; count--)
                {
                    // Time round-trips through DateTime.ToBinary and FromBinary, which keep the
                    // Kind along with the ticks.
                    info.Items.Add(new FileIndexItem
                    {
                        Id = reader.ReadInt32(),
                        Time = DateTime.FromBinary(reader.ReadInt64()),
                        SamplingCount = reader.ReadInt32(),
                        SamplingInterval = reader.ReadInt32(),
                        FilePath = reader.ReadString(),
                    });
                }
                return info;
            });
        }

        internal static void SaveFileIndexFile(string indexPath, FileIndexInfo info)
        {
            Save(indexPath, writer =>
            {
                // The count goes first so the loader knows how many entries follow; BinaryWriter
                // length-prefixes each FilePath string.
                writer.Write(info.Items.Count);
                foreach (var item in info.Items)
                {
                    writer.Write(item.Id);
                    writer.Write(item.Time.ToBinary());
                    writer.Write(item.SamplingCount);
                    writer.Write(item.SamplingInterval);
                    writer.Write(item.FilePath);
                }
            });
        }

        /// <summary>
        /// Removes the entry with the id from the index; the data file stays.
        /// </summary>
        public static void DeleteFileIndexFile(string indexPath, int id)
        {
            var info = LoadFileIndexFile(indexPath);
            // The file is rewritten only when at least one entry matched; a missing or unmarked
            // file, or an unknown id, leaves it untouched.
            if (info != null && info.Items.RemoveAll(item => item.Id == id) > 0)
            {
                SaveFileIndexFile(indexPath, info);
            }
        }

        /// <summary>
        /// Null when the file is missing or holds no continuous data.
        /// </summary>
        public static ContinuousData LoadDataFile(string path)
        {
            // Each array is read as a length and then that many values, and initializer
            // assignments run top to bottom, matching CreateContinuousDataFile; e.g. two channel
            // ids and four values take 4 + 8 + 4 + 32 = 48 bytes after the tag and interval.
            return Load(path, reader => new ContinuousData
            {
                ElectronicTag = reader.ReadString(),
                SamplingInterval = reader.ReadInt32(),
                ChannelIds = Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadInt32()).ToArray(),
                Values = Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadDouble()).ToArray(),
            });
        }

        public static void CreateContinuousDataFile(string path, ContinuousData data)
        {
            Save(path, writer =>
            {
                writer.Write(data.ElectronicTag);
                writer.Write(data.SamplingInterval);
                writer.Write(data.ChannelIds.Length);
                // Passing writer.Write binds the int overload for ChannelIds and the double
                // overload for Values, matching ReadInt32 and ReadDouble in LoadDataFile.
                Array.ForEach(data.ChannelIds, writer.Write);
                writer.Write(data.Values.Length);
                Array.ForEach(data.Values, writer.Write);
            });
        }

        private static T Load<T>(string path, Func<BinaryReader, T> read) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                // A file that exists but does not start with the marker gives null; a file shorter
                // than its fields makes the reader throw EndOfStreamException.
                return reader.ReadInt32() == (int)FileType.ContinuousData ? read(reader) : null;
            }
        }

        private static void Save(string path, Action<BinaryWriter> write)
        {
            // File.Create truncates an existing file, so each save replaces the whole content.
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write((int)FileType.ContinuousData);
                write(writer);
            }
        }
    }
}
