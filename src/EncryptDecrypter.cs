/*
 * Reverses a chained XOR scheme for strings and byte arrays. Each output element is the input
 * element XORed with the previous output element and with a rolling salt. The salt starts from the
 * fixed byte, and after every position it is squared plus one and cut to its low eight bits.
 */
using System.Text;

namespace Scanalyzer
{
    public static class EncryptDecrypter
    {
        private static readonly byte salt = 0x2A;

        public static string DecryptKey(string key)
        {
            // A null or empty key yields an empty string.
            if (key == null)
                return "";
            if (key.CompareTo("") == 0)
                return "";
            byte tempSalt = (byte)((salt * salt) + 1);
            char c = (char)(key[0] ^ tempSalt);
            StringBuilder ret = new StringBuilder(key.Length);
            ret.Append(c);
            for (int i = 1; i < key.Length; i++)
            {
                // The salt is a byte, so only the low eight bits of each char are affected by it.
                c = (char)(key[i] ^ ret[i - 1] ^ tempSalt);
                tempSalt = (byte)(tempSalt * tempSalt + 1);
                ret.Append(c);
            }
            return ret.ToString();
        }

        public static byte[] DecryptFile(byte[] file)
        {
            byte tempSalt = (byte)((salt * salt) + 1);
            // The first byte uses only the salt, because it has no previous output.
            byte c = (byte)(file[0] ^ tempSalt);
            byte[] ret = new byte[file.Length];
            ret[0] = c;
            for (int i = 1; i < file.Length; i++)
            {
                c = (byte)(file[i] ^ ret[i - 1] ^ tempSalt);
                tempSalt = (byte)(tempSalt * tempSalt + 1);
                ret[i] = c;
            }

            return ret;
        }

    }
}
