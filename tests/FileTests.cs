using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NSClassFile;
using Xunit;

namespace NSClass.Tests
{
    public class FileTests
    {
        [Fact]
        public void FileHelpers()
        {
            var Png = Path.Combine(Application.StartupPath, "Image", "IconsDialog", "Error.png");
            var Missing = Path.Combine(Application.StartupPath, "no_such_file.png");
            Assert.Equal(32, NSClassFile.File.LoadImage(Png).Width);
            Assert.Null(NSClassFile.File.LoadImage(Missing));
            using (new FileStream(Png, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var Picture = NSClassFile.File.LoadImage(Png))
            using (var Copy = new MemoryStream())
            {
                Picture.Save(Copy, Picture.RawFormat);
                Assert.Equal(32, Image.FromStream(Copy).Width);
            }

            Assert.Equal("", NSClassFile.File.CheckedOpenFile(Png));
            Assert.Equal("Файл не существует!", NSClassFile.File.CheckedOpenFile(Missing));

            Assert.Equal("b.txt", NSClassFile.File.GetFilename(@"C:\a\b.txt"));
            Assert.Equal(@"C:\a\", NSClassFile.File.CheckPath(@"C:\a"));
            Assert.Equal(@"C:\a\", NSClassFile.File.CheckPath(@"C:\a\"));
            Assert.Equal("", NSClassFile.File.CheckPath(""));

            Assert.Equal(new FileInfo(Png).Length, NSClassFile.File.GetFileSize(Png));
            Assert.Equal(0, NSClassFile.File.GetFileSize(Missing));
        }

        [Fact]
        public void SaveLogAppendsTabSeparatedLines()
        {
            var LogFile = Path.Combine(Application.StartupPath, "Logs",
                "Log_TestForm_" + DateTime.Today.ToString("yyyy-MM-dd") + ".log");
            System.IO.File.Delete(LogFile);

            Log.SaveLog("U1", "first", "TestForm");
            Log.SaveLog("U2", "second", "TestForm");

            var Lines = System.IO.File.ReadAllText(LogFile).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, Lines.Length);
            Assert.EndsWith("\tU1\tfirst\t", Lines[0]);
            Assert.EndsWith("\tU2\tsecond\t", Lines[1]);
        }
    }
}
