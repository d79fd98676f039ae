/*
 * Tests the updater end to end against a local HTTP server. InfoReader turns an update XML into
 * UpdateInfo, and IsOnlineUpdate compares versions. UpdateLoader then downloads and checks the
 * files, and UpdateApplication applies them to the app folder. Each test gets a fresh temp root
 * with an app folder and a temp folder, and the temp folder is assigned to the static
 * UpdateLoader.RootTemp. LoadFiles runs under a capturing SynchronizationContext whose Post runs
 * callbacks inline, and the test waits until a completion or failure event arrives.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using TELVAREN.APP.Updater;
using TestSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// A GUID-named root per instance keeps tests from sharing files; Dispose deletes it
        /// recursively.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
        readonly string app;
        /// <summary>
        /// Saved so Dispose can undo the directory change made before UpdateApplication.
        /// </summary>
        readonly string oldCwd = Directory.GetCurrentDirectory();
        readonly LoopbackServer server = new LoopbackServer();

        public UpdaterTests()
        {
            app = Directory.CreateDirectory(Path.Combine(root, "app")).FullName;
            // RootTemp is static, so each test overwrites it; this shared state is why test
            // parallelization is disabled.
            UpdateLoader.RootTemp = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
        }

        public void Dispose()
        {
            // The working directory goes back first, so root is no longer the current directory
            // when it is deleted.
            Directory.SetCurrentDirectory(oldCwd);
            server.Dispose();
            Directory.Delete(root, true);
        }

        static string Md5(byte[] data)
        {
            // Lowercase two-digit hex per byte, for example bytes 0x0A 0xFF give "0aff".
            return string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));
        }

        static byte[] ZipWithFolder()
        {
            var ms = new MemoryStream();
            using (var zip = new ZipOutputStream(ms))
            {
                // A trailing-slash entry with no data adds a folder, so the archive holds a
                // directory plus a file inside it.
                zip.PutNextEntry(new ZipEntry("docs/"));
                zip.PutNextEntry(new ZipEntry("docs/readme.txt"));
                byte[] text = Encoding.ASCII.GetBytes("zipped text");
                zip.Write(text, 0, text.Length);
            }
            // Read after the using block, because disposing the ZipOutputStream finishes the
            // archive; ToArray still works on a closed MemoryStream.
            return ms.ToArray();
        }

        string Xml(string version, string body)
        {
            // The body is inserted unescaped, so callers pass ready-made XML elements.
            return "<?xml version=\"1.0\"?><updater targetversion=\"" + version + "\">" + body + "</updater>";
        }

        [Fact]
        public void ReadInfo_ReadsFilesRemovePathsAndBlockers()
        {
            string xml = Path.Combine(root, "u.xml");
            // The second dlpath sets only a file name and a capitalised "True", next to a fully
            // specified first entry.
            File.WriteAllText(xml, Xml("3.1",
                "\n <dlpath localfilename=\"a.dll\" localfolder=\"lib\" targetversion=\"3.1\" checksum=\"abc\" iszipped=\"false\">http://127.0.0.1/a.dll</dlpath>" +
                "\n <dlpath localfilename=\"p.zip\" iszipped=\"True\">http://127.0.0.1/p.zip</dlpath>" +
                "\n <rmpath>old.dll</rmpath><processname>cysaria</processname><windowname>ScratchPad</windowname>\n"));

            UpdateInfo info = new InfoReader().ReadInfo(new Uri(xml));

            Assert.Equal("3.1", info.TargetVersion);
            Assert.Equal(2, info.DownloadPaths.Count);
            UpdateFile a = info.DownloadPaths[0];
            // Comparing arrays checks all five fields of the first entry in one assertion.
            Assert.Equal(new[] { "http://127.0.0.1/a.dll", "a.dll", "lib", "3.1", "abc" },
                         new[] { a.DownloadPath, a.LocalFilename, a.LocalFolder, a.TargetVersion, a.Checksum });
            Assert.False(a.IsZipped);
            Assert.True(info.DownloadPaths[1].IsZipped);
            // Single also asserts there is exactly one element.
            Assert.Equal("old.dll", info.RelRemovePaths.Single());
            Assert.Equal("cysaria", info.NotAllowedProcessName.Single());
            Assert.Equal("ScratchPad", info.NotAllowedWindowName.Single());
        }

        /// <summary>
        /// As strings "2.9" sorts above "2.10"; numerically 10 beats 9, so only the first row finds
        /// an update.
        /// </summary>
        [Theory]
        [InlineData("2.10", "2.9", true)]
        [InlineData("2.9", "2.10", false)]
        public void IsOnlineUpdate_ComparesVersionsNumerically(string target, string local, bool expected)
        {
            server.Files["update.xml"] = Encoding.UTF8.GetBytes(Xml(target, ""));
            UpdateInfo info;

            // The UpdateXMLPath carries the local version, and the Uri is where the XML is fetched
            // from.
            bool found = new InfoReader().IsOnlineUpdate(new UpdateXMLPath(server.Url + "update.xml", local),
                                                         new Uri(server.Url + "update.xml"), out info);

            Assert.Equal(expected, found);
            // The target version is read even when no update is reported.
            Assert.Equal(target, info.TargetVersion);
            // An xtemp file appears in RootTemp only when an update is found.
            Assert.Equal(expected, File.Exists(Path.Combine(UpdateLoader.RootTemp, "xtemp")));
        }

        // Runs LoadFiles with its events delivered through a context that records a thrown error and a reported failure
        sealed class CaptureContext : SynchronizationContext
        {
            /// <summary>
            /// Error holds an exception thrown by a posted callback, and Failure holds the one
            /// reported through UpdateFailed.
            /// </summary>
            public Exception Error, Failure;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public override void Post(SendOrPostCallback d, object state)
            {
                // Done is set on a thrown error too, so the wait in Load cannot hang on it.
                try { d(state); }
                catch (Exception e) { Error = e; Done.Set(); }
            }
        }

        CaptureContext Load(UpdateLoader loader)
        {
            var ctx = new CaptureContext();
            loader.UpdateCompleted += (s, e) => ctx.Done.Set();
            // Either event releases the wait.
            loader.UpdateFailed += (s, e) => { ctx.Failure = e.GetException(); ctx.Done.Set(); };
            SynchronizationContext previous = SynchronizationContext.Current;
            // Installed before LoadFiles, so anything it posts through the current context runs
            // via Post above.
            SynchronizationContext.SetSynchronizationContext(ctx);
            // The finally restores the previous context even if LoadFiles throws.
            try { loader.LoadFiles(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
            // A hang shows up as a failure after 20 seconds.
            Assert.True(ctx.Done.Wait(20000));
            return ctx;
        }

        [Fact]
        public void UpdateRun_DownloadsChecksUnzipsAndUpdatesTheApplicationFolder()
        {
            // The fixed seed gives the same 50000 bytes every run, which are enough for partial
            // progress reports.
            byte[] dll = new byte[50000];
            new Random(1).NextBytes(dll);
            byte[] zip = ZipWithFolder();
            server.Files["v2/app.dll"] = dll;
            server.Files["v2/docs.zip"] = zip;
            // Two files, so each finished file adds 50: after app.dll the total is 50, and after
            // docs.zip it is 100. The first checksum is uppercased and the second is lowercase.
            server.Files["update.xml"] = Encoding.UTF8.GetBytes(Xml("2.10",
                "<dlpath localfilename=\"app.dll\" localfolder=\"bin\" checksum=\"" + Md5(dll).ToUpper() + "\">" + server.Url + "v2/app.dll</dlpath>" +
                "<dlpath localfilename=\"docs.zip\" iszipped=\"true\" checksum=\"" + Md5(zip) + "\">" + server.Url + "v2/docs.zip</dlpath>" +
                "<rmpath>old.dll</rmpath>"));
            Directory.CreateDirectory(Path.Combine(app, "bin"));
            // An older app.dll to be overwritten and an old.dll the rmpath entry should delete.
            File.WriteAllText(Path.Combine(app, "bin", "app.dll"), "version 2.9");
            File.WriteAllText(Path.Combine(app, "old.dll"), "obsolete");
            var uxml = new UpdateXMLPath(server.Url + "update.xml", "2.9");
            UpdateInfo info;
            Assert.True(new InfoReader().IsOnlineUpdate(uxml, new Uri(uxml.DecodedPath), out info));

            var loader = new UpdateLoader(info, uxml);
            var progress = new System.Collections.Generic.List<UpdateProgressChangedEventArgs>();
            loader.UpdateProgressChanged += (s, e) => progress.Add(e);
            CaptureContext ctx = Load(loader);

            Assert.Null(ctx.Error);
            Assert.Contains(progress, p => p.CurrentFilename == "app.dll" && p.CurrentFilePercentage == 100 && p.TotalPercentage == 50);
            // At least one report arrives mid-download, before any file has finished.
            Assert.Contains(progress, p => p.CurrentFilePercentage < 100 && p.DownloadedFiles == 0);
            Assert.Equal(100, progress.Last().TotalPercentage);

            // UpdateApplication runs with the app folder as the current directory, and the checks
            // below look for its output there.
            Directory.SetCurrentDirectory(app);
            loader.UpdateApplication();

            Assert.Equal(dll, File.ReadAllBytes(Path.Combine(app, "bin", "app.dll")));
            Assert.Equal("zipped text", File.ReadAllText(Path.Combine(app, "docs", "readme.txt")));
            Assert.False(File.Exists(Path.Combine(app, "old.dll")));
            // The download folder and xtemp are both removed once the update is applied.
            Assert.False(Directory.Exists(Path.Combine(UpdateLoader.RootTemp, UpdateLoader.TempFolder)));
            Assert.False(File.Exists(Path.Combine(UpdateLoader.RootTemp, "xtemp")));
            using (Stream s = File.OpenRead(Path.Combine(app, "uxml")))
            {
                // The stored UpdateXMLPath keeps the same URL but now records the target version.
                var stored = (UpdateXMLPath)new BinaryFormatter().Deserialize(s);
                Assert.Equal("2.10", stored.DecodedVersion);
                Assert.Equal(uxml.DecodedPath, stored.DecodedPath);
            }
        }

        [Fact]
        public void UpdateRun_RefusesAFileWithAWrongChecksum()
        {
            // The server serves bytes whose MD5 differs from the expected checksum.
            server.Files["app.dll"] = Encoding.ASCII.GetBytes("tampered");
            // Built directly, without an XML file.
            var info = new UpdateInfo { TargetVersion = "2.10" };
            info.DownloadPaths.Add(new UpdateFile(server.Url + "app.dll", "app.dll") { Checksum = Md5(Encoding.ASCII.GetBytes("original")) });
            var loader = new UpdateLoader(info, new UpdateXMLPath(server.Url + "update.xml", "2.9"));
            bool completed = false;
            loader.UpdateCompleted += (s, e) => completed = true;

            CaptureContext ctx = Load(loader);

            Assert.Null(ctx.Error);
            // A checksum mismatch is reported through UpdateFailed, with an InvalidDataException
            // as the inner exception, rather than thrown.
            Assert.IsType<InvalidDataException>(ctx.Failure.InnerException);
            Assert.False(completed);
            // The temp download folder is removed after the failure as well.
            Assert.False(Directory.Exists(Path.Combine(UpdateLoader.RootTemp, UpdateLoader.TempFolder)));
        }

        [Fact]
        public void LangSource_ReadsTheEmbeddedTexts()
        {
            // The embedded text for the key "Install" is "Install".
            Assert.Equal("Install", LangSource.Get("Install"));
        }
    }
}
