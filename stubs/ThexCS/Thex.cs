// Stand-in for the outside ThexCS library, which no registry serves: only the members that the
// program calls. Each GetTTH gives the 24-byte root of the Tiger Tree Hash of a file (THEX);
// Tiger itself comes from BouncyCastle.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace ThexCS
{
    public class Thex
    {
        private const int LeafSize = 1024;

        public byte[] GetTTH(string Filename)
        {
            var Level = new List<byte[]>();
            using (var Stream = File.OpenRead(Filename))
            {
                var Leaf = new byte[LeafSize];
                int Read;
                while ((Read = Stream.Read(Leaf, 0, LeafSize)) > 0)
                    Level.Add(Tiger(0x00, Leaf, Read, null));
            }
            if (Level.Count == 0)
                Level.Add(Tiger(0x00, new byte[0], 0, null));

            while (Level.Count > 1)
            {
                var Next = new List<byte[]>();
                for (var i = 0; i < Level.Count; i += 2)
                    Next.Add(i + 1 < Level.Count ? Tiger(0x01, Level[i], 24, Level[i + 1]) : Level[i]);
                Level = Next;
            }
            return Level[0];
        }

        private static byte[] Tiger(byte Prefix, byte[] Leaf, int Length, byte[] Right)
        {
            var Digest = new TigerDigest();
            Digest.Update(Prefix);
            Digest.BlockUpdate(Leaf, 0, Length);
            if (Right != null) Digest.BlockUpdate(Right, 0, Right.Length);
            var Hash = new byte[Digest.GetDigestSize()];
            Digest.DoFinal(Hash, 0);
            return Hash;
        }
    }

    public class ThexOptimized : Thex
    {
    }

    public class ThexThreaded : Thex
    {
        public byte[] GetTTH_Value(string Filename)
        {
            return GetTTH(Filename);
        }
    }

    public static class Base32
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>RFC 4648 Base32, upper case, without padding.</summary>
        public static string ToBase32String(byte[] Bytes)
        {
            var Text = new StringBuilder();
            int Buffer = 0, Bits = 0;
            foreach (var Byte in Bytes)
            {
                Buffer = (Buffer << 8) | Byte;
                Bits += 8;
                while (Bits >= 5)
                {
                    Bits -= 5;
                    Text.Append(Alphabet[(Buffer >> Bits) & 31]);
                }
            }
            if (Bits > 0) Text.Append(Alphabet[(Buffer << (5 - Bits)) & 31]);
            return Text.ToString();
        }
    }
}
