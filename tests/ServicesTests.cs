/*
 * Tests error report saving and sending, the update check, project zip repair and EXIF copying
 * against real files in fresh temp folders and an HTTP receiver on 127.0.0.1. LocalServer records
 * each request's method, path and body on a background thread and answers every request with a
 * settable text. The error report tests steer the program to a receiver by writing an
 * AppSettings.xml into the writable folder, while FreePort supplies ports that nothing listens on
 * to make sending or checking fail. Zip repair is tested on a small stored zip built in memory.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zennorio.Content;
using Zennorio.ErrorReport;
using Zennorio.Updater2;
using Recovery = Zennorio.ZipRecovery.ZipRecovery;

namespace Zennorio.Tests
{
    // Error report, update check, zip repair and EXIF of the services part. The servers are a local
    // receiver (LocalServer below) on 127.0.0.1, reached the way the program reaches stubs/servers.
    public class ServicesTests
    {
        #region Error report

        [Fact]
        public async Task ErrorReportIsSavedWithExceptionAndEmailAndSentToTheReceiver()
        {
            var dir = NewDirectory();
            using (var server = new LocalServer())
            {
                WriteReceiverSetting(dir, server.Url + "errorreport");
                var reportsDir = Path.Combine(dir, "ErrorReport");

                // The null progress is cast so the call binds to the overload taking
                // IProgress<int>.
                var (sent, exception) = await ErrorReportDirectory.TrySaveAndSendAsync(NewReport(), reportsDir, CancellationToken.None, (IProgress<int>)null);

                Assert.True(sent, exception?.ToString());
                var reportPath = Assert.Single(Directory.GetFiles(reportsDir, "*.zip"));
                var info = ReadInfo(reportPath);
                Assert.Contains("Saving failed: disk full", info);
                Assert.Contains("user@example.org", info);
                // A report still to be sent is marked by an .unsent file, so none may remain after
                // a successful send.
                Assert.Empty(Directory.GetFiles(reportsDir, "*.unsent"));
                var post = Assert.Single(server.Requests);
                Assert.Equal("POST /errorreport", post.Line);
                // The posted body must be byte for byte the saved zip.
                Assert.Equal(File.ReadAllBytes(reportPath), post.Body);
            }
        }

        [Fact]
        public async Task ErrorReportThatCouldNotBeSentIsSentLaterButASavedOnlyReportIsNot()
        {
            var dir = NewDirectory();
            var reportsDir = Path.Combine(dir, "ErrorReport");
            // FreePort's listener is already stopped, so nothing answers on this port and the
            // first send fails, leaving its .unsent mark.
            WriteReceiverSetting(dir, "http://127.0.0.1:" + FreePort() + "/errorreport");

            var (sent, _) = await ErrorReportDirectory.TrySaveAndSendAsync(NewReport(), reportsDir, CancellationToken.None, (IProgress<int>)null);
            Assert.False(sent);
            var notToSend = NewReport();
            notToSend.Info.Email = "closed-the-form@example.org";
            // TrySave only saves: it adds a second zip but no .unsent mark, which gives two zips
            // and exactly one mark.
            Assert.True(ErrorReportDirectory.TrySave(notToSend, reportsDir, out var savedOnly, out var saveException), saveException?.ToString());
            Assert.Equal(2, Directory.GetFiles(reportsDir, "*.zip").Length);
            Assert.Single(Directory.GetFiles(reportsDir, "*.unsent"));

            using (var server = new LocalServer())
            {
                WriteReceiverSetting(dir, server.Url + "errorreport");
                // Sending runs in the background, so the loop polls up to 100 times at 100 ms,
                // about ten seconds, until no mark is left.
                ErrorReportDirectory.BeginSendUnsentReports(reportsDir);
                for (int i = 0; i < 100 && Directory.GetFiles(reportsDir, "*.unsent").Length > 0; i++)
                    await Task.Delay(100);

                Assert.Empty(Directory.GetFiles(reportsDir, "*.unsent"));
                var post = Assert.Single(server.Requests);
                // The only post must not be the saved-only report, which shows that a report
                // without an .unsent mark is never sent later.
                Assert.NotEqual(File.ReadAllBytes(savedOnly), post.Body);
            }
        }

        static ErrorReportBuilder NewReport()
        {
            var builder = new ErrorReportBuilder("ArborSonic3D", new Version(5, 4, 0), "Desktop", Path.GetTempPath());
            builder.Info.Email = "user@example.org";
            builder.Info.Exception = new IOException("Saving failed: disk full");
            return builder;
        }

        static void WriteReceiverSetting(string writableDir, string url)
            => File.WriteAllText(Path.Combine(writableDir, "AppSettings.xml"), "<o><Services><ErrorReportUrl t=\"s\" v=\"" + url + "\" /></Services></o>");

        static string ReadInfo(string reportPath)
        {
            // The report zip must contain an info.txt entry; its whole text is returned for the
            // Contains checks.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(reportPath))
            using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("info.txt"))))
                return reader.ReadToEnd();
        }

        #endregion

        #region Update check

        [Fact]
        public void UpdateCheckFindsNewerSameOrOfferedDowngradeVersion()
        {
            var installed = new Version(5, 4, 0);
            using (var server = new LocalServer())
            {
                // the -updaterMetadataUrl option replaces the built-in address
                string unreachable = "http://127.0.0.1:" + FreePort() + "/latest.xml";
                // Each call swaps the receiver's answer, then asks with the unreachable address
                // first and the receiver's address last, so a result can only come from the
                // receiver.
                LatestAppInstaller Check(string metadata)
                {
                    server.Response = metadata;
                    var info = LatestAppInstaller.MetadataFileUrl.GetClientInfoDict(installed, NewDirectory());
                    return LatestAppInstaller.DownloadLatestInfo(unreachable, info, null, NewDirectory(), server.Url + "update/latest.xml");
                }

                var newer = Check("<latest version=\"5.4.1\" url=\"http://127.0.0.1/setup.exe\" />");
                Assert.True(newer.Version > installed);
                Assert.False(newer.OfferDowngrade(installed));

                // An equal version comes back unchanged rather than being filtered out.
                Assert.Equal(installed, Check("<latest version=\"5.4.0\" url=\"http://127.0.0.1/setup.exe\" />").Version);

                // downgradeFrom lists 5.3.9 and 5.4.0. The installed 5.4.0 is in that list, so a
                // downgrade is offered; 5.3.5 is not, so none is offered for it.
                var older = Check("<latest version=\"5.3.0\" url=\"http://127.0.0.1/setup.exe\" downgradeFrom=\"5.3.9;5.4.0\" />");
                Assert.True(older.Version < installed);
                Assert.True(older.OfferDowngrade(installed));
                Assert.False(older.OfferDowngrade(new Version(5, 3, 5)));
                // Every recorded request is a GET to the path passed last, confirming that it
                // replaces the built-in address.
                Assert.All(server.Requests, r => Assert.StartsWith("GET /update/latest.xml", r.Line));
            }
        }

        [Fact]
        public void UpdateCheckWithoutServerGivesNoResult()
        {
            string unreachable = "http://127.0.0.1:" + FreePort() + "/latest.xml";
            // With no address answering, an empty client info dictionary and no replacement
            // address, the check must return null rather than throw.
            Assert.Null(LatestAppInstaller.DownloadLatestInfo(unreachable, new System.Collections.Generic.Dictionary<string, string>(), null, NewDirectory(), null));
        }

        #endregion

        #region Zip repair

        [Fact]
        public void HealthyProjectZipIsLeftAlone()
        {
            var path = Path.Combine(NewDirectory(), "tree.f3d");
            File.WriteAllBytes(path, StoredProjectZip());

            Assert.Equal(Recovery.Result.HealthyZip, Recovery.RecoverProject(path, out _));
            // A healthy zip must not cause a recovered copy to be written next to it.
            Assert.False(File.Exists(Recovery.GetRecoveredFilePath(path, out _)));
        }

        [Fact]
        public void Base64EncodedProjectZipIsDecoded()
        {
            var path = Path.Combine(NewDirectory(), "tree.f3d");
            var zip = StoredProjectZip();
            // The whole zip is written as Base64 text; recovery must decode it back to exactly the
            // original bytes.
            File.WriteAllText(path, Convert.ToBase64String(zip));

            Assert.Equal(Recovery.Result.RecoverySuccess, Recovery.RecoverProject(path, out _));
            Assert.Equal(zip, File.ReadAllBytes(Recovery.GetRecoveredFilePath(path, out _)));
        }

        [Fact]
        public void StoredProjectZipWithoutCentralDirectoryIsRebuilt()
        {
            var path = Path.Combine(NewDirectory(), "tree.f3d");
            var zip = StoredProjectZip();
            // The file is cut at the first central directory header, so only local headers and
            // entry data remain; the entries are stored uncompressed, which leaves their data
            // readable without the directory.
            int centralDirectory = IndexOf(zip, new byte[] { 0x50, 0x4b, 0x01, 0x02 });
            File.WriteAllBytes(path, zip.Take(centralDirectory).ToArray());

            Assert.Equal(Recovery.Result.RecoverySuccess, Recovery.RecoverProject(path, out var log));
            using (var repaired = new ICSharpCode.SharpZipLib.Zip.ZipFile(Recovery.GetRecoveredFilePath(path, out _)))
            using (var reader = new StreamReader(repaired.GetInputStream(repaired.GetEntry("project.f3d"))))
                Assert.Equal(ProjectXml, reader.ReadToEnd());
        }

        const string ProjectXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><o><ProjectName t=\"s\" v=\"Oak 12\" /></o>";

        static byte[] StoredProjectZip()
        {
            var output = new MemoryStream();
            // IsStreamOwner is false so disposing the zip stream, which writes the central
            // directory, leaves the MemoryStream open for ToArray.
            using (var zip = new ZipOutputStream(output) { IsStreamOwner = false })
            {
                foreach (var (name, text) in new[] { ("project.f3d", ProjectXml), ("images/readme.txt", "no images") })
                {
                    var data = Encoding.UTF8.GetBytes(text);
                    var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
                    crc.Update(data);
                    // The sizes and CRC are set before the data is written so the local header
                    // carries them, and the stored data appears in the file as plain bytes.
                    zip.PutNextEntry(new ZipEntry(name) { CompressionMethod = CompressionMethod.Stored, Size = data.Length, CompressedSize = data.Length, Crc = crc.Value });
                    zip.Write(data, 0, data.Length);
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// Tries each start offset in turn and returns the first where every pattern byte matches;
        /// First throws if the pattern is never found.
        /// </summary>
        static int IndexOf(byte[] data, byte[] pattern)
            => Enumerable.Range(0, data.Length - pattern.Length).First(i => pattern.Select((b, k) => data[i + k] == b).All(x => x));

        #endregion

        #region EXIF

        [Fact]
        public void ImportedImageKeepsItsExifTagsButNotOrientationOrResolution()
        {
            var dir = NewDirectory();
            var source = Path.Combine(dir, "photo.jpg");
            // A plain 64×48 JPEG is saved first, then reopened and rewritten in place with the
            // tags added.
            using (var bitmap = new Bitmap(64, 48))
                bitmap.Save(source, ImageFormat.Jpeg);
            using (var stream = File.Open(source, FileMode.Open))
            {
                var image = ExifLibrary.ImageFile.FromStream(stream);
                image.Properties.Set(ExifLibrary.ExifTag.DateTime, new DateTime(2024, 5, 1, 10, 30, 0, DateTimeKind.Utc));
                image.Properties.Set(ExifLibrary.ExifTag.UserComment, "{\"projectId\":\"p1\"}");
                // Latitude is given as degrees, minutes and seconds, which read back as 47 30 45.
                image.Properties.Set(ExifLibrary.ExifTag.GPSLatitude, 47, 30, 45f);
                image.Properties.Set(ExifLibrary.ExifTag.GPSLatitudeRef, "N");
                // An orientation tag is set so the test can show that it is dropped when copying.
                image.Properties.Set(ExifLibrary.ExifTag.Orientation, 6);
                // The file is truncated before saving so no bytes of the longer or shorter old
                // image remain after the new one.
                stream.SetLength(0);
                image.Save(stream);
            }

            var target = new MemoryStream();
            using (var stream = File.OpenRead(source))
            using (var bitmap = new Bitmap(64, 48))
                ImageContainerContent.SaveJpeg(bitmap, target, 90, ImageContainerContent.LoadExifTagsFrom(stream, true), skipOrientationTag: true);

            var tags = ImageContainerContent.LoadExifTagsFrom(target, true).ToDictionary(t => t.Tag, t => t.ToString());
            // The date comes back in EXIF's colon-separated form.
            Assert.Equal("2024:05:01 10:30:00", tags[ExifLibrary.ExifTag.DateTime]);
            Assert.Equal("{\"projectId\":\"p1\"}", tags[ExifLibrary.ExifTag.UserComment]);
            Assert.Equal("47 30 45", tags[ExifLibrary.ExifTag.GPSLatitude]);
            Assert.Equal("N", tags[ExifLibrary.ExifTag.GPSLatitudeRef]);
            Assert.False(tags.ContainsKey(ExifLibrary.ExifTag.Orientation));
            // The stream is rewound so that the saved JPEG decodes from its start; a width of 64
            // shows the image itself survived.
            target.Position = 0;
            using (var saved = Image.FromStream(target))
                Assert.Equal(64, saved.Width);
        }

        #endregion

        static string NewDirectory()
        {
            // Each call makes a new folder under temp/services-tests with a GUID name, so tests
            // never share files.
            var dir = Path.Combine(Path.GetTempPath(), "services-tests", Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped again at once, so
            // the number is returned with nothing listening on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>An HTTP receiver on 127.0.0.1 that records each request and answers GETs with <see cref="Response"/>.</summary>
        sealed class LocalServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            readonly Thread thread;

            public LocalServer()
            {
                Url = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // A background thread does not keep the test process alive if the listener is
                // never closed.
                thread = new Thread(Serve) { IsBackground = true };
                thread.Start();
            }

            public string Url { get; }
            /// <summary>
            /// Volatile because the test thread writes it while the server thread reads it for each
            /// answer.
            /// </summary>
            public volatile string Response = "ok";
            /// <summary>
            /// A concurrent queue, since requests are added on the server thread and read on the
            /// test thread.
            /// </summary>
            public ConcurrentQueue<(string Line, byte[] Body)> Requests { get; } = new ConcurrentQueue<(string, byte[])>();

            void Serve()
            {
                try
                {
                    while (listener.IsListening)
                    {
                        // GetContext blocks until a request arrives; closing the listener in
                        // Dispose makes it throw, and the catches below end the thread quietly.
                        var context = listener.GetContext();
                        var body = new MemoryStream();
                        context.Request.InputStream.CopyTo(body);
                        Requests.Enqueue((context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery, body.ToArray()));
                        // Every request, POSTs included, gets Response as its body with its exact
                        // length set.
                        var answer = Encoding.UTF8.GetBytes(Response);
                        context.Response.ContentLength64 = answer.Length;
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }

            public void Dispose() => listener.Close();
        }
    }
}
