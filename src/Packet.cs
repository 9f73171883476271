using System;
using System.IO;
using System.Text;

namespace IMS_v2
{
    public static class Packet
    {
        /// <summary>
        /// Packages data: its length, then the data XORed with the hash.
        /// </summary>
        public static byte[] Package(byte[] Data, string hash)
        {
            byte[] main = new byte[Data.Length + 4];
            BitConverter.GetBytes(Data.Length).CopyTo(main, 0);
            Scramble(Data, hash).CopyTo(main, 4);
            return main;
        }

        /// <summary>
        /// Reads the data out of a package made with the same hash.
        /// </summary>
        public static byte[] UnPackage(byte[] Data, string hash)
        {
            byte[] main = new byte[BitConverter.ToInt32(Data, 0)];
            Array.Copy(Data, 4, main, 0, main.Length);
            return Scramble(main, hash);
        }

        /// <summary>
        /// Reads one whole package from the stream, its length first, however many reads it takes.
        /// </summary>
        public static byte[] Read(Stream stream)
        {
            byte[] main = new byte[4];
            for (int read = 0; read < main.Length; )
            {
                int count = stream.Read(main, read, main.Length - read);
                if (count == 0)
                {
                    throw new IOException("The connection closed within a package.");
                }
                read += count;
                if (read == 4)
                {
                    Array.Resize(ref main, 4 + BitConverter.ToInt32(main, 0));
                }
            }
            return main;
        }

        /// <summary>
        /// XORs each byte with the hash's bytes in turn.
        /// </summary>
        static byte[] Scramble(byte[] Data, string hash)
        {
            byte[] key = Encoding.UTF8.GetBytes(hash);
            byte[] main = (byte[])Data.Clone();
            for (int i = 0; i < main.Length && key.Length > 0; i++)
            {
                main[i] ^= key[i % key.Length];
            }
            return main;
        }
    }
}
