/*
 * Copies a whole stream into a new byte array, rewinding to the start first and reading 32 KB
 * chunks until Read returns zero.
 */
using System.IO;

namespace BelmeTo
{
    internal class StreamHelper
    {
        public static byte[] ReadFully(Stream stream)
        {
            stream.Position = 0;
            byte[] buffer = new byte[32768];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }
    }
}
