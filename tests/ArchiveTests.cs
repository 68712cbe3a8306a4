using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NSClassSevenZIP;
using Xunit;

namespace NSClass.Tests
{
    public class ArchiveTests
    {
        private static readonly string Work = Path.Combine(Application.StartupPath, "archives");

        private static string Fresh(string Name)
        {
            var Folder = Path.Combine(Work, Name);
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        private static byte[] Noise(int Size, int Seed)
        {
            var Bytes = new byte[Size];
            new Random(Seed).NextBytes(Bytes);
            return Bytes;
        }

        [Fact]
        public void PackAndUnpack()
        {
            var Folder = Fresh("pack");
            var Source = Path.Combine(Folder, "data.bin");
            System.IO.File.WriteAllBytes(Source, Noise(5000, 1));

            var Secret = Path.Combine(Folder, "secret.7z");
            Assert.Equal("", SevenZip.AddToArchive(Source, Secret, " pass word ", "", true, "7z"));
            Assert.True(SevenZip.ExtractFromArchive(Secret, Path.Combine(Folder, "out7z"), "pass word", true));
            Assert.Equal(Noise(5000, 1), System.IO.File.ReadAllBytes(Path.Combine(Folder, "out7z", "data.bin")));

            var Zip = Path.Combine(Folder, "plain.zip");
            Assert.Equal("", SevenZip.AddToArchive(Source, Zip, "", "", false, "zip"));
            var Changed = Path.Combine(Folder, "changed.txt");
            System.IO.File.WriteAllText(Changed, "changed");
            Assert.Equal("", SevenZip.AddToArchive(Changed, Zip, "", "", true, "update"));
            Assert.True(SevenZip.ExtractFromArchive(Zip, Path.Combine(Folder, "outzip"), "", false));
            Assert.Equal(Noise(5000, 1), System.IO.File.ReadAllBytes(Path.Combine(Folder, "outzip", "data.bin")));
            Assert.Equal("changed", System.IO.File.ReadAllText(Path.Combine(Folder, "outzip", "changed.txt")));
        }

        [Fact]
        public void FailuresAreReported()
        {
            var Folder = Fresh("fail");
            var Answered = Dialogs.Answer();
            Assert.False(SevenZip.ExtractFromArchive(Path.Combine(Folder, "none.7z"), Folder, "", true));
            Assert.Contains("none.7z", Answered.Result[0]);

            var Archiver = Path.Combine(Application.StartupPath, "Plugins", "7z.exe");
            System.IO.File.Move(Archiver, Archiver + ".away");
            try
            {
                Assert.Equal("Ошибка", SevenZip.AddToArchive(Archiver + ".away", Path.Combine(Folder, "a.7z"), "", "", true, "7z"));
                ArchiveFile.CreateArchiveWithTTH(Archiver + ".away", Folder, "Lost", "");
                Assert.False(Directory.Exists(Path.Combine(Folder, "Lost")));
            }
            finally { System.IO.File.Move(Archiver + ".away", Archiver); }
        }

        [Fact]
        public void SplitArchiveListsPartsWithTTH()
        {
            var Folder = Fresh("split");
            var Source = Path.Combine(Folder, "big.bin");
            System.IO.File.WriteAllBytes(Source, Noise(12 * 1024 * 1024, 2));

            ArchiveFile.CreateArchiveWithTTH(Source, Folder, "Пакет", "pw");

            var Parts = Directory.GetFiles(Path.Combine(Folder, "Пакет"), "Пакет.7z.*").OrderBy(P => P).ToArray();
            Assert.True(Parts.Length >= 2);
            var List = XElement.Load(Path.Combine(Folder, "Пакет", "Пакет_PARTS_TTH.XML"));
            Assert.Equal(Parts.Length.ToString(), (string)List.Attribute("ZIPFILES"));
            Assert.Equal(Parts.Select(Path.GetFileName), List.Elements("ZIP").Select(Z => (string)Z.Attribute("FILENAME")).OrderBy(N => N));
            foreach (var Zip in List.Elements("ZIP"))
                Assert.Equal(NSClassFile.TTH.GetTTH(Path.Combine(Folder, "Пакет", (string)Zip.Attribute("FILENAME"))), (string)Zip.Attribute("TTH"));
        }
    }
}
