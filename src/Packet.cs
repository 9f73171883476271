using System;
using System.Text;

namespace IMS_v2
{
    public static class Packet
    {
        /// <summary>
        /// Packages data: its length, the data XORed with the hash, then one spare byte.
        /// </summary>
        public static byte[] Package(byte[] Data, string hash)
        {
            byte[] main = new byte[Data.Length + 5];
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
