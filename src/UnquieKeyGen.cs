/*
 * Builds random-looking text keys from a seeded Random. Each key byte is the average of several
 * random draws, and the bytes are hashed with SHA-1 into lowercase hex separated by "!".
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace IMS_v2
{
    public class UnquieKeyGen
    {
        private Random Rand;

        /// <summary>
        /// Initalizes a Generator using the number given as a seed.
        /// </summary>
        /// <param name="Seed">
        /// Number used for seed.
        /// </param>
        public UnquieKeyGen(int Seed)
        {
            // The seed sets the whole key sequence, so two generators given equal seeds produce
            // the same keys.
            Rand = new Random(Seed.GetHashCode());
        }

        /// <summary>
        /// Gets a unquie key.
        /// </summary>
        public string GenerateKey(int length = 16, int times = 2, int min = 0, int max = 256)
        {
            byte[,] Randoms = new byte[length, times];
            byte[] Keyin = new byte[length];
            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < times; j++)
                {
                    // Next excludes max, so the defaults give values from 0 to 255, which fit in a
                    // byte.
                    Randoms[i, j] = (byte)Rand.Next(min, max);
                }
            }

            for (int i = 0; i < length; i++)
            {
                int sum = 0;
                for (int j = 0; j < times; j++)
                {
                    sum += Randoms[i, j];
                }
                // Integer division truncates the average, so draws of 10 and 13 give 11.
                Keyin[i] = (byte)(sum / times);
            }
            // SHA-1 always yields 20 bytes, so whatever the length, the key is 59 characters, such
            // as "ab!cd!...".
            return BitConverter.ToString(
                   new SHA1CryptoServiceProvider().ComputeHash(Keyin)).Replace("-", "!").ToLower();
        }
    }
}
