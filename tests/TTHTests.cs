using System.IO;
using System.Linq;
using System.Windows.Forms;
using NSClassFile;
using Xunit;

namespace NSClass.Tests
{
    public class TTHTests
    {
        private static string MakeFile(string Name, byte[] Content)
        {
            var Path = System.IO.Path.Combine(Application.StartupPath, "tth_" + Name);
            System.IO.File.WriteAllBytes(Path, Content);
            return Path;
        }

        [Theory]
        [InlineData(0, 0, "LWPNACQDBZRYXW3VHJVCJ64QBZNGHOHHHZWCLNQ")]
        [InlineData(1, 0, "VK54ZIEEVTWNAUI5D5RDFIL37LX2IQNSTAXFKSA")]
        [InlineData(1024, (byte)'A', "L66Q4YVNAFWVS23X2HJIRA5ZJ7WXR3F26RSASFA")]
        [InlineData(1025, (byte)'A', "PZMRYHGY6LTBEH63ZWAHDORHSYTLO4LEFUIKHWY")]
        public void PublishedValuesByEveryMethod(int Size, byte Fill, string Expected)
        {
            var Path = MakeFile(Size + "_" + Fill, Enumerable.Repeat(Fill, Size).ToArray());
            Assert.Equal(Expected, TTH.GetTTH(Path));
            for (var Method = 0; Method <= 2; Method++)
                Assert.Equal(Expected, TTH.GetTTH(Path, Method));
        }
    }
}
