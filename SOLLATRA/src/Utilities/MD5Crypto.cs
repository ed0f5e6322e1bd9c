using System.IO;
using System.Numerics;
using System.Security.Cryptography;

namespace SOLLATRA.Utilities
{
    class MD5Crypto
    {
        /// <summary>
        /// MD5 of the file's content; 0 when the file cannot be read, which the caller skips.
        /// </summary>
        public BigInteger GetHash(string path)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return new BigInteger(md5.ComputeHash(stream));
                }
            }
            catch (System.Exception)
            {
                // Locked, removed or denied files are skipped by the caller.
                return BigInteger.Zero;
            }
        }
    }
}
