/*
 * Tests the program's file and logging foundations. It covers XML settings written and read back,
 * a FileLocker that appends to a locked file, and sequence comparison over an iterator. It also
 * covers a project zip that is saved and extracted, FLog keeping records in memory until file
 * logging is allowed, and Zstd compression of CSV logs. Each test works in its own fresh temporary
 * folder from NewTempDir. FLog's settings are static and shared by every user of FLog, so the
 * logging test sets them and then restores AllowCreatingLogFiles and DirPath.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Log;

namespace Zennorio.Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// A random file name is added as a suffix so that folders never collide, and FullName
        /// gives the absolute path.
        /// </summary>
        private static string NewTempDir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + "_" + Path.GetRandomFileName())).FullName;
        }

        // The XML settings format of project files and AppSettings.xml: values, nested objects and
        // arrays come back with their types and contents.
        [Fact]
        public void XmlSettingFileWrittenIsReadBack()
        {
            string path = Path.Combine(NewTempDir("settings"), "AppSettings.xml");
            var root = new SettingObject();
            root.GetOrSetValue("FileVersion", 3);
            root.GetOrSetValue("Ratio", 1.25);
            // The angle brackets, ampersand and quotes must be escaped in XML and come back
            // unchanged.
            root.GetOrSetObject("LastUsedData").GetOrSetValue("CurrentDirectory", "C:\\a <b> & \"c\"");
            var list = root.AddArrayOfValues("Sensors");
            for (int i = 0; i < 3; i++)
            {
                var value = new SettingValue();
                // Written as short; the read-back at 630 checks that the type stays Int16 rather
                // than being widened.
                value.Write((short)(10 * i));
                list.Add(value);
            }
            var cell = new SettingValue();
            cell.Write(7);
            // Three levels, array of arrays to array of arrays to array of values holding one
            // cell, read back at index 0 on each level.
            root.AddArrayOfArrays("Grid").AddArrayOfArrays().AddArrayOfValues().Add(cell);
            using (var file = new XmlSettingFile(root, path, Encoding.UTF8))
                file.WriteFile();

            // Opened on the path alone, the file is read, and its Root is the top object.
            using (var file = new XmlSettingFile(path, Encoding.UTF8))
            {
                var read = (SettingObject)file.Root;
                Assert.Equal(3, read.GetValue("FileVersion").ReadInt32());
                Assert.Equal(1.25, read.GetValue("Ratio").ReadDouble());
                Assert.Equal("C:\\a <b> & \"c\"", read.GetObject("LastUsedData").GetValue("CurrentDirectory").ReadString());
                var sensors = read.GetArrayOfValues("Sensors");
                // 10 * i for i from 0 to 2 gives 0, 10 and 20.
                Assert.Equal(new short[] { 0, 10, 20 }, Enumerable.Range(0, sensors.Count).Select(i => sensors[i].ReadInt16()).ToArray());
                Assert.Equal(SettingValueType.Int16, sensors[1].ValueType);
                Assert.Equal(7, read.GetArrayOfArrays("Grid").GetArrayOfArrays(0).GetArrayOfValues(0)[0].ReadInt32());
            }

            // A write that cannot land (its folder is gone) is reported, not taken as saved.
            using (var file = new XmlSettingFile(root, Path.Combine(Path.GetDirectoryName(path), "gone", "AppSettings.xml"), Encoding.UTF8))
                Assert.ThrowsAny<IOException>(() => file.WriteFile());
        }

        // A locker opened for appending keeps the content and writes after it; copying a locker
        // onto itself leaves its content as it was.
        [Fact]
        public void FileLockerKeepsTheFileContent()
        {
            string path = Path.Combine(NewTempDir("locker"), "a.txt");
            File.WriteAllText(path, "abc");
            using (var locked = FileLocker.Lock(path, FileMode.Append))
            {
                // The byte lands after "abc", as the final "abcd" shows, so the stream starts
                // where the append-mode locker stands.
                using (var stream = locked.SimulateOpen(false, SeekOrigin.Current))
                    stream.WriteByte((byte)'d');
                locked.CopyTo(locked);
            }
            Assert.Equal("abcd", File.ReadAllText(path));
        }

        // Two equal sequences compare equal also when one comes from an iterator.
        [Fact]
        public void SequenceEqualsTakesIteratorSequences()
        {
            // Called by full name as static methods, since that namespace is not imported; this
            // Cast is the program's, not System.Linq's.
            Assert.True(Zennorio.ArborSonic3D.Utils.Collections.EnumerableExtensions.SequenceEquals(
                Zennorio.ArborSonic3D.Utils.Collections.EnumerableExtensions.Cast<int>(new[] { 1, 2 }), new[] { 1, 2 }));
        }

        // A project zip starts with the dummy entry and then project.f3d; extracting it gives back
        // every file but the dummy.
        [Fact]
        public void ProjectZipWrittenIsExtractedBack()
        {
            string source = NewTempDir("project");
            // A minimal project file whose content must survive the round trip byte for byte.
            File.WriteAllText(Path.Combine(source, "project.f3d"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><root><v t=\"i\" v=\"1\" /></root>");
            Directory.CreateDirectory(Path.Combine(source, "recordings"));
            File.WriteAllText(Path.Combine(source, "recordings", "01.txt"), "IN 01 01234 01250\n");
            string zipPath = Path.Combine(NewTempDir("zip"), "a.f3d");

            // SaveTo reports success with true.
            using (var locked = FileLocker.Lock(zipPath, FileMode.Create))
                Assert.True(new ProjectFiles2(source, false).SaveTo(locked));

            using (var zip = new ZipFile(zipPath))
            {
                var names = zip.Cast<ZipEntry>().Select(e => e.Name).ToArray();
                // Zip entry names use '/', and the order is asserted too.
                Assert.Equal(new[] { "dummy.bin", "project.f3d", "recordings/01.txt" }, names);
            }

            string target = NewTempDir("extracted");
            var extracted = new ProjectFiles2(target, true);
            using (var locked = FileLocker.Lock(zipPath, FileMode.Open))
                extracted.ExtractFrom(locked, true);
            Assert.Equal(File.ReadAllText(Path.Combine(source, "project.f3d")), File.ReadAllText(Path.Combine(target, "project.f3d")));
            Assert.Equal("IN 01 01234 01250\n", File.ReadAllText(Path.Combine(target, "recordings", "01.txt")));
            // Every file but dummy.bin comes back.
            Assert.False(File.Exists(Path.Combine(target, "dummy.bin")));
        }

        // Records logged before AllowCreatingLogFiles stay in memory; afterwards a CSV log file
        // is created in DirPath and holds the records.
        [Fact]
        public void FLogCreatesLogFileOnlyOnceAllowed()
        {
            string dir = Path.Combine(NewTempDir("logs"), "csvlogs");
            FLog.AllowCreatingLogFiles = false;
            FLog.DirPath = dir;
            FLog.FileNamePrefix = "as3dlog_";
            // Called before this test logs anything, with file creation off and this test's folder
            // and prefix set.
            FLog.FlushMemoryLogToString(true);

            FLog.Warn("before \"allowed\"", new InvalidOperationException("first"));
            Assert.False(Directory.Exists(dir) && Directory.GetFiles(dir).Length > 0);
            string memory = FLog.FlushMemoryLogToString(true);
            // CSV quoting: the message before "allowed" is wrapped in quotes, with each inner
            // quote doubled.
            Assert.Contains("\"before \"\"allowed\"\"\"", memory);
            Assert.Contains("first", memory);

            FLog.AllowCreatingLogFiles = true;
            try
            {
                FLog.Error("after allowed");
                string[] files = Directory.GetFiles(dir);
                // Exactly one file is created for the records after allowing.
                Assert.Single(files);
                Assert.StartsWith("as3dlog_", Path.GetFileName(files[0]));
                Assert.EndsWith(".csv", files[0]);
                string text;
                // FileShare.ReadWrite lets the read share the file with a writer that still has it
                // open.
                using (var reader = new StreamReader(new FileStream(files[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    text = reader.ReadToEnd();
                Assert.Contains("\"ERROR\"", text);
                Assert.Contains("after allowed", text);
                // Records held in memory before allowing do not reach the file.
                Assert.DoesNotContain("before", text);
            }
            finally
            {
                // Restores the static settings so that later FLog users create no files in this
                // folder.
                FLog.AllowCreatingLogFiles = false;
                FLog.DirPath = null;
            }
        }

        // Compressing the CSV logs replaces each with a ".zst"; a CSV that cannot be read (another
        // instance still holds it) stays in place.
        [Fact]
        public void LogCompressionKeepsCsvItCouldNotCompress()
        {
            string dir = NewTempDir("zstlogs");
            string done = Path.Combine(dir, "as3dlog_old.csv");
            string held = Path.Combine(dir, "as3dlog_held.csv");
            File.WriteAllText(done, "\"ERROR\",\"old\"\n");
            File.WriteAllText(held, "\"ERROR\",\"held\"\n");

            // FileShare.None keeps the compression from opening this file while the using lasts.
            using (new FileStream(held, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Zstd.CompressFilesInDir(dir);
            FLog.FlushMemoryLogToString(true);

            Assert.False(File.Exists(done));
            Assert.True(File.Exists(done + ".zst"));
            // The held CSV keeps its content and gets no replacement.
            Assert.Equal("\"ERROR\",\"held\"\n", File.ReadAllText(held));
        }
    }
}
