/*
 * Implements MGF1 by hashing the seed followed by a 4-byte big-endian counter and concatenating
 * the outputs until maskLength bytes are filled. The loop and the tail step share the counter i,
 * so the tail continues numbering where the loop stopped.
 */
using System.Collections.Generic;

namespace ZalneRio
{
    public class Mgf1
    {
        public static byte[] Compute(IDigest digest, byte[] seed, int maskLength)
        {
            int digestLength = digest.DigestLength;
            byte[] mask = new byte[maskLength];
            byte[] temp = new byte[digestLength];

            byte[] counter = new byte[4];
            int i = 0;

            List<byte> seedCounter = new List<byte>();
            // maskLength / digestLength counts whole blocks. With a 32-byte digest and maskLength
            // 50, the loop runs once, for i = 0, and fills bytes 0 to 31.
            for (; i < maskLength / digestLength; i++)
            {
                seedCounter.Clear();
                ItoOSP(i, counter);
                seedCounter.AddRange(seed);
                seedCounter.AddRange(counter);

                digest.Digest(seedCounter.ToArray()).CopyTo(mask, i * digestLength);
            }

            seedCounter.Clear();
            // In that example 1 * 32 = 32 < 50, so seed || 00 00 00 01 is hashed and only its
            // first 18 bytes are copied; a maskLength that is a multiple of the digest length
            // skips this step.
            if (i * digestLength < maskLength)
            {
                ItoOSP(i, counter);
                seedCounter.AddRange(seed);
                seedCounter.AddRange(counter);

                temp = digest.Digest(seedCounter.ToArray());
                System.Array.Copy(temp, 0, mask, i * digestLength, mask.Length - i * digestLength);
            }

            return mask;
        }

        private static void ItoOSP(int i, byte[] sp)
        {
            // Writes i most significant byte first, so 1 becomes 00 00 00 01 and 256 becomes 00 00
            // 01 00.
            sp[0] = (byte)((uint)i >> 24);
            sp[1] = (byte)((uint)i >> 16);
            sp[2] = (byte)((uint)i >> 8);
            sp[3] = (byte)(uint)i;
        }
    }
}
