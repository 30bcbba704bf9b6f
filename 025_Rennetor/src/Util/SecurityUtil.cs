/*
 * Turns a password held as a char array into a Base64 char array. ToByteArray writes a fixed byte
 * prefix and then the password's bytes, and Encrypt hashes that once with SHA-256 and then
 * rehashes the digest repeatedly.
 */
using System;
using System.Security.Cryptography;

namespace Rennetor.Util
{
    public class SecurityUtil
    {
        private const int IterationCount = 1272;
        public static char[] Encrypt(char[] password)
        {
            var hashAlgorithm = SHA256.Create();
            var bytes = ToByteArray(password);
            var hash = hashAlgorithm.ComputeHash(bytes);
            // Wipes the byte copy of the password once its first hash exists.
            Array.Clear(bytes, 0, bytes.Length);
            // Gives 1273 SHA-256 passes in all, counting the first.
            for (var i = 0; i < IterationCount; i++)
                hash = hashAlgorithm.ComputeHash(hash);
            // A 32-byte digest always encodes to 44 Base64 chars.
            return Convert.ToBase64String(hash).ToCharArray();
        }

        private static byte[] ToByteArray(char[] c)
        {
            var salt = new byte[] {
                        0x00, 0x00, 0x00, 0x00, 
                        0x00, 0x00, 0x00, 0x00
                    };
            // Eight prefix bytes plus two per char, so "ab" needs 12 bytes.
            var bytes = new byte[(c.Length * 2) + salt.Length];
            salt.CopyTo(bytes, 0);

            var i = salt.Length;
            for (var j = 0; j < c.Length; j++)
            {
                // Each char is written high byte first, so 'A' (0x0041) becomes 0x00, 0x41.
                bytes[i++] = (byte)((c[j] & 0xFF00) >> 8);
                bytes[i++] = (byte)(c[j] & 0xFF);
            }
            return bytes;
        }
    }
}
