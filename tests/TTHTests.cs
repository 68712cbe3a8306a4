/*
 * Checks that TTH.GetTTH returns a 39-character hash and that method numbers 0, 1 and 2 agree with
 * the default call. Files of varied size and fill byte are written to the startup folder for this.
 * Also checks that a missing file gives an empty hash.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NSClassFile;
using Xunit;

namespace NSClass.Tests
{
    public class TTHTests
    {
        [Theory]
        [InlineData(0, 0, "LWPNACQDBZRYXW3VHJVCJ64QBZNGHOHHHZWCLNQ")]
        [InlineData(1, 0, "VK54ZIEEVTWNAUI5D5RDFIL37LX2IQNSTAXFKSA")]
        [InlineData(1024, (byte)'A', "L66Q4YVNAFWVS23X2HJIRA5ZJ7WXR3F26RSASFA")]
        [InlineData(1025, (byte)'A', "PZMRYHGY6LTBEH63ZWAHDORHSYTLO4LEFUIKHWY")]
        [InlineData(3 * 1024 * 1024 + 5, (byte)'B', null)]
        public void EveryMethodGivesTheSameHash(int Size, byte Fill, string Published)
        {
            var Path = System.IO.Path.Combine(Application.StartupPath, "tth_" + Size + "_" + Fill);
            System.IO.File.WriteAllBytes(Path, Enumerable.Repeat(Fill, Size).ToArray());

            var Hash = TTH.GetTTH(Path);
            Assert.Equal(39, Hash.Length);
            // A null expected value skips the fixed-hash check.
            if (Published != null) Assert.Equal(Published, Hash);
            for (var Method = 0; Method <= 2; Method++)
                Assert.Equal(Hash, TTH.GetTTH(Path, Method));
        }

        [Fact]
        public void MissingFileGivesEmptyHash()
        {
            Assert.Equal("", TTH.GetTTH(Path.Combine(Application.StartupPath, "no_such_file.bin"), 1));
            // The program's message loop runs on; the tray icon must be gone before the run ends.
            var Until = DateTime.Now.AddSeconds(1.5);
            // DoEvents pumps pending messages every 20 ms for 1.5 seconds.
            while (DateTime.Now < Until) { Application.DoEvents(); Thread.Sleep(20); }
        }
    }
}
