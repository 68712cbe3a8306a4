/*
 * Exercises the FTP and HTTP helpers against local servers supplied as xUnit class fixtures.
 * FtpTests shares one FtpServer across its tests, and HttpTests shares one HttpServer whose file
 * tables its constructor fills before every test. The FTP tests write and read files directly
 * under the server root on disk, so they check the server's filesystem as well as the return
 * values. Status labels and ref strings carry result codes out of the library calls. The tests
 * expect "0" on success and other digits for failures or for skipped work.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NSClassNet;
using Xunit;

namespace NSClass.Tests
{
    public class FtpTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer Server;
        /// <summary>
        /// Labels passed by ref to the FTP calls; each test reads Status.Text for the code the call
        /// left there. xUnit creates a new test instance per test, so they are not shared between
        /// tests.
        /// </summary>
        private Label Message = new Label(), Status = new Label();

        public FtpTests(FtpServer Server) => this.Server = Server;

        private static byte[] Content(int Size) => Enumerable.Range(0, Size).Select(I => (byte)(I * 7)).ToArray();

        private static void WaitFor(Func<bool> Done)
        {
            // Polls at most 50 times, 100 ms apart (about five seconds), and returns silently on
            // timeout so the next assertion reports the failure.
            for (var Try = 0; Try < 50 && !Done(); Try++) Thread.Sleep(100);
        }

        [Fact]
        public void UploadDownloadAndSize()
        {
            var Source = Path.Combine(Application.StartupPath, "ftp_source.bin");
            System.IO.File.WriteAllBytes(Source, Content(5000));
            string Text = "", Code = "";
            long Sent = -1;
            // Upload reports through ref strings: the test expects Code "0", the success text in
            // Text, and Sent equal to the 5000 bytes written.
            Assert.True(FTP.Upload(Source, "up", "a.bin", Server.Address, "user", "secret", ref Text, ref Code, ref Sent));
            Assert.Equal(new[] { "0", "Готово!" }, new[] { Code, Text });
            Assert.Equal(5000, Sent);
            var OnServer = Path.Combine(Server.Root, "up", "a.bin");
            // The server process may still be writing the file after Upload returns, so the test
            // waits for the full 5000 bytes before comparing content.
            WaitFor(() => System.IO.File.Exists(OnServer) && new FileInfo(OnServer).Length == 5000);
            Assert.Equal(Content(5000), System.IO.File.ReadAllBytes(OnServer));

            // Here the remote path includes the folder, while Download below takes the folder and
            // file name as separate arguments.
            Assert.Equal(5000, FTP.GetFileSize("up/a.bin", Server.Address, "user", "secret", ref Message, ref Status));
            Assert.Equal("0", Status.Text);

            var Destination = Path.Combine(Application.StartupPath, "ftp_download");
            Directory.CreateDirectory(Destination);
            long Total = 0, Received = 0;
            // Download returns an empty string on success, and both Total and Received are
            // expected to end at the file size.
            Assert.Equal("", FTP.Download("a.bin", "up", Destination, Server.Address, "user", "secret",
                ref Message, ref Status, ref Total, ref Received));
            Assert.Equal(new[] { "0", "Готово!" }, new[] { Status.Text, Message.Text });
            Assert.Equal(5000, Total);
            Assert.Equal(5000, Received);
            Assert.Equal(Content(5000), System.IO.File.ReadAllBytes(Path.Combine(Destination, "a.bin")));
        }

        [Fact]
        public void FailuresReportServerMessage()
        {
            var Source = Path.Combine(Application.StartupPath, "ftp_refused.bin");
            System.IO.File.WriteAllBytes(Source, Content(10));
            string Text = "", Code = "";
            long Sent = -1;
            // Wrong password: the test expects the server's 530 reply in Text, Code "1", and Sent
            // changed from -1 to 0.
            Assert.False(FTP.Upload(Source, "up", "x.bin", Server.Address, "user", "wrong", ref Text, ref Code, ref Sent));
            Assert.Equal("1", Code);
            Assert.Contains("530", Text);
            Assert.Equal(0, Sent);

            var Destination = Path.Combine(Application.StartupPath, "ftp_download");
            Directory.CreateDirectory(Destination);
            long Total = 0, Received = 0;
            // A missing remote file yields a non-empty return text and status "1", and no local
            // file may be left behind.
            Assert.NotEqual("", FTP.Download("none.bin", "up", Destination, Server.Address, "user", "secret",
                ref Message, ref Status, ref Total, ref Received));
            Assert.Equal("1", Status.Text);
            Assert.False(System.IO.File.Exists(Path.Combine(Destination, "none.bin")));
        }

        [Fact]
        public void FoldersRenameAndDelete()
        {
            // The file is written straight into the server folder on disk, so Rename has something
            // to act on without an upload.
            System.IO.File.WriteAllBytes(Path.Combine(Server.Root, "up", "old.txt"), Content(3));
            var Ftp = new FTP();
            Ftp.MakeDir("made", Server.Address, "user", "secret", ref Message, ref Status);
            Assert.Equal("0", Status.Text);
            Assert.True(Directory.Exists(Path.Combine(Server.Root, "made")));

            Assert.Contains("made", Ftp.GetFileList(Server.Address, "user", "secret", ref Message, ref Status));
            // In the detailed listing, a directory line starts with d and ends with its name, as
            // in ls -l output.
            Assert.Contains(Ftp.GetFilesDetailList(Server.Address, "user", "secret", ref Message, ref Status),
                Line => Line.StartsWith("d") && Line.EndsWith(" made"));

            // The new name is given without a folder, and the test expects the file to stay beside
            // the old one in up.
            Ftp.Rename("up/old.txt", "new.txt", Server.Address, "user", "secret", ref Message, ref Status);
            Assert.Equal("0", Status.Text);
            Assert.True(System.IO.File.Exists(Path.Combine(Server.Root, "up", "new.txt")));

            string Text = "", Code = "";
            // Delete is static and reports through ref strings; an empty Text counts as success
            // here.
            FTP.Delete("up/new.txt", Server.Address, "user", "secret", ref Text, ref Code);
            Assert.Equal("", Text);
            Assert.False(System.IO.File.Exists(Path.Combine(Server.Root, "up", "new.txt")));
            var Away = Path.Combine(Application.StartupPath, "ftp_away");
            if (Directory.Exists(Away)) Directory.Delete(Away, true);
            Directory.CreateDirectory(Away);
            // Moving every folder out leaves the root empty, because these tests write no files at
            // its top level. The listing calls below therefore run against an empty directory.
            foreach (var Folder in Directory.GetDirectories(Server.Root)) Directory.Move(Folder, Path.Combine(Away, Path.GetFileName(Folder)));
            try
            {
                // A failed listing shows a modal message box, so the call runs on its own thread.
                var Listed = Task.Run(() => Ftp.GetFileList(Server.Address, "user", "secret", ref Message, ref Status));
                // Waits at most 20 seconds, so a call stuck on an unanswered dialog fails the test
                // instead of hanging it.
                Assert.True(Listed.Wait(20000));
                Assert.Empty(Listed.Result);
                // The detailed listing of an empty root is expected to be empty with status "0".
                Assert.Empty(Ftp.GetFilesDetailList(Server.Address, "user", "secret", ref Message, ref Status));
                Assert.Equal("0", Status.Text);
            }
            finally
            {
                // Folders go back even when an assertion fails, because the fixture and its root
                // are shared with the other FTP tests.
                foreach (var Folder in Directory.GetDirectories(Away)) Directory.Move(Folder, Path.Combine(Server.Root, Path.GetFileName(Folder)));
            }
        }
    }

    public class HttpTests : IClassFixture<HttpServer>
    {
        private readonly HttpServer Server;
        /// <summary>
        /// 300000 bytes cycling through 0..250, so byte 251 is 0 again; the same array serves every
        /// test.
        /// </summary>
        private static readonly byte[] Body = Enumerable.Range(0, 300000).Select(I => (byte)(I % 251)).ToArray();

        /// <summary>
        /// Runs before each test but only assigns the same keys again, so the shared server's
        /// tables end up unchanged. Gets counts are never reset.
        /// </summary>
        public HttpTests(HttpServer Server)
        {
            this.Server = Server;
            Server.Files["page.txt"] = System.Text.Encoding.UTF8.GetBytes("Привет");
            Server.Files["data.bin"] = Body;
            Server.Files["chunked.bin"] = Body;
            Server.Chunked["chunked.bin"] = true;
            Server.Files["failing.bin"] = Body;
            Server.Failing["failing.bin"] = true;
        }

        private static string Local(string Name)
        {
            // Removes a file left from an earlier run so each destination starts absent;
            // File.Delete does nothing when the file is missing.
            var Path = System.IO.Path.Combine(Application.StartupPath, "http_" + Name);
            System.IO.File.Delete(Path);
            return Path;
        }

        private static string BodyTTH()
        {
            var Path = Local("reference.bin");
            System.IO.File.WriteAllBytes(Path, Body);
            // Hashes a local copy of Body, so the expected hash comes from TTH.GetTTH rather than
            // a constant.
            return NSClassFile.TTH.GetTTH(Path);
        }

        [Fact]
        public void TextRequests()
        {
            var Result = "";
            // The trailing CR LF on the URL must not break the request, and the UTF-8 body comes
            // back as text.
            Assert.True(new HTTP().GET(Server.Prefix + "page.txt\r\n", ref Result));
            Assert.Equal("Привет", Result);
            Assert.False(new HTTP().GET(Server.Prefix + "none.txt", ref Result));
            // On failure Result holds the error text, here containing the 404 status.
            Assert.Contains("404", Result);

            // A space becomes + and / becomes %2f, in lower case.
            Assert.Equal("a+b%2f", HTTP.UrlEncode("a b/"));
            // A missing trailing slash is appended, a present one is kept, and an empty string
            // comes back unchanged.
            Assert.Equal("http://host/", new HTTP().CheckURL("http://host"));
            Assert.Equal("http://host/", new HTTP().CheckURL("http://host/"));
            Assert.Equal("", new HTTP().CheckURL(""));
        }

        [Fact]
        public void DownloadChecksTTH()
        {
            Assert.Equal(Body.Length, HTTP.GetFileSize(Server.Url("data.bin")));
            // An unknown file gives a size of 0.
            Assert.Equal(0, HTTP.GetFileSize(Server.Url("none.bin")));

            var Good = BodyTTH();
            var Dest = Local("tth.bin");
            Assert.True(new HTTP().HTTPDownLoadFile(Server.Url("data.bin"), Dest, Good));
            Assert.Equal(Body, System.IO.File.ReadAllBytes(Dest));

            // Records the GET count, so the next call can be shown to send no new GET when Dest
            // already holds content with the expected hash.
            var Gets = Server.Gets["data.bin"];
            Assert.True(new HTTP().HTTPDownLoadFile(Server.Url("data.bin"), Dest, Good));
            Assert.Equal(Gets, Server.Gets["data.bin"]);

            // With a hash that cannot match, the test expects false and no file left at Dest.
            Assert.False(new HTTP().HTTPDownLoadFile(Server.Url("data.bin"), Dest, "WRONGTTH"));
            Assert.False(System.IO.File.Exists(Dest));
        }

        [Fact]
        public void DownloadReportsProgress()
        {
            long Received = 0, Total = 0;
            string Log = "";
            var Complete = false;
            // This overload reports through refs: Received and Total end at the body length and
            // Complete is set.
            Assert.True(new HTTP().HTTPDownLoadFile(Server.Url("data.bin"), Local("ref.bin"), ref Received, ref Total, "", ref Log, ref Complete));
            Assert.True(Complete);
            Assert.Equal(Body.Length, Received);
            Assert.Equal(Body.Length, Total);

            var Dest = Local("failing.bin");
            // The failing name gets a 500 reply. Complete is still expected true, and no partial
            // file may remain.
            Assert.False(new HTTP().HTTPDownLoadFile(Server.Url("failing.bin"), Dest, ref Received, ref Total, "", ref Log, ref Complete));
            Assert.True(Complete);
            Assert.False(System.IO.File.Exists(Dest));
        }

        [Fact]
        public void DownloadWithProgressBar()
        {
            var Progress = new ProgressBar();
            Label Log = new Label(), Status = new Label();
            var Dest = Local("bar.bin");
            // Codes expected in Status: 0 for a fresh download, 1 when Dest already holds the file
            // from the call before, and 2 for a 404 or 500.
            Assert.True(HTTP.HTTPDownLoadFile(Server.Url("data.bin"), Dest, ref Progress, ref Log, ref Status));
            Assert.Equal("0", Status.Text);
            Assert.Equal(Body, System.IO.File.ReadAllBytes(Dest));

            // Status is cleared before each call so a stale code cannot satisfy the next
            // assertion.
            Status.Text = "";
            Assert.True(HTTP.HTTPDownLoadFile(Server.Url("data.bin"), Dest, ref Progress, ref Log, ref Status));
            Assert.Equal("1", Status.Text);

            Status.Text = "";
            Assert.False(HTTP.HTTPDownLoadFile(Server.Url("none.bin"), Local("none.bin"), ref Progress, ref Log, ref Status));
            Assert.Equal("2", Status.Text);

            Status.Text = "";
            Dest = Local("chunked.bin");
            // The chunked reply has no Content-Length, so the download must finish without a known
            // total.
            Assert.True(HTTP.HTTPDownLoadFile(Server.Url("chunked.bin"), Dest, ref Progress, ref Log, ref Status));
            Assert.Equal("0", Status.Text);
            Assert.Equal(Body, System.IO.File.ReadAllBytes(Dest));

            Status.Text = "";
            Dest = Local("failing.bin");
            Assert.False(HTTP.HTTPDownLoadFile(Server.Url("failing.bin"), Dest, ref Progress, ref Log, ref Status));
            Assert.Equal("2", Status.Text);
            Assert.False(System.IO.File.Exists(Dest));
        }
    }
}
