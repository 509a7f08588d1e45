/*
 * Converts between hex text, decimal text, byte arrays and readable strings, and builds a fixed
 * list of source and destination data blocks. The hex parsers clean their input (spaces, and in
 * the Try forms also "0x") and walk it two characters at a time. Higher-level helpers reuse the
 * lower ones: HexStringAddChecksum parses with HexStringToByteArray and formats with
 * ByteArraytoHexString, and TryHEXAsciiToString decodes through the lenient
 * TryHexStringToByteArray. The hex TryParse calls share the static culture field ci.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

using Scanalyzer;

namespace Scanalyzer
{
    public class SupportFunctions
    {
        public static Boolean ConfigManagerErrorState = false;

        static public bool TryHexStringToByteArray(string s, UInt16 length, out byte[] hex_bytes)
        {
            hex_bytes = null;
            s = s.Replace(" ", "");
            s = s.Replace("0x", "");
            List<byte> barray = new List<byte>();
            // An odd digit count gets a leading zero so pairs line up from the right, e.g. "ABC"
            // becomes "0ABC" and gives 0x0A, 0xBC.
            if ((s.Length % 2) > 0) { s = "0" + s; }
            if (s.Length > (length * 2))
                return false;

            // Left-pads with zero bytes up to the requested length, e.g. "1F" with length 4 gives
            // 00 00 00 1F; the check above keeps this count from going negative.
            int pad_count = (length - (s.Length / 2));
            for (int i = 0; i < pad_count; i++)
            {
                barray.Add(0);
            }

            for (int i = 0; i + 1 < s.Length; i += 2)
            {
                byte b = 0;
                // NumberStyles.HexNumber does not accept a "0x" prefix, which is why it is
                // stripped first; any non-hex pair fails the whole conversion and leaves hex_bytes
                // null.
                if (!byte.TryParse(s.Substring(i, 2), NumberStyles.HexNumber, ci, out b))
                    return false;
                barray.Add(b);
            }
            hex_bytes = barray.ToArray();
            return true;
        }

        static public bool TryHexStringToByteArray(string s, out byte[] hex_bytes)
        {
            hex_bytes = null;
            s = s.Replace(" ", "");
            s = s.Replace("0x", "");
            List<byte> barray = new List<byte>();
            if ((s.Length % 2) > 0) { s = "0" + s; }

            // Same as the padded overload but the result is exactly as long as the digits give,
            // with no length limit.
            for (int i = 0; i + 1 < s.Length; i += 2)
            {
                byte b = 0;
                if (!byte.TryParse(s.Substring(i, 2), NumberStyles.HexNumber, ci, out b))
                    return false;
                barray.Add(b);
            }
            hex_bytes = barray.ToArray();
            return true;
        }

        static public byte[] HexStringToByteArray(string s)
        {
            s = s.Replace(" ", "");
            List<byte> barray = new List<byte>();
            // Unlike the Try forms, "0x" is not stripped and no leading zero is added, so a
            // trailing odd digit is dropped; a bad pair is skipped, e.g. "1G2A" gives just 0x2A.
            for (int i = 0; i + 1 < s.Length; i += 2)
            {
                try
                {
                    byte b = Byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber); // if we find bad data, then skip (lose ) that one.
                    barray.Add(b);
                }
                catch {}
            }
            return barray.ToArray();
        }

        static public byte[] IntStringToByteArray(string s, UInt16 count)
        {
            // Each step assumes a little-endian host, where the low-order byte comes first, so
            // trimming from the end drops high-order bytes and the reversal gives big-endian
            // output; "258" with count 2 gives 02 01 trimmed, then 01 02 returned. Values too wide
            // for count lose their high bytes.
            List<byte> list_from_uint = new List<byte>(BitConverter.GetBytes(UInt64.Parse(s)));
            while (list_from_uint.Count > count)
                list_from_uint.RemoveAt(list_from_uint.Count - 1);
            List<byte> list_return = new List<byte>();
            for (int i = list_from_uint.Count - 1; i >= 0; i--)
                list_return.Add(list_from_uint[i]);
            return list_return.ToArray();
        }
        static public string ByteArrayToIntString(byte[] baray)
        {
            UInt64 output = 0;
            List<byte> baylist = new List<byte>();

            // Reverses the big-endian input into BitConverter's order and zero-fills to the 8
            // bytes ToUInt64 needs; [01 02] becomes 02 01 00 … and yields "258".
            for (int i = baray.Length - 1; i >= 0; i--)
            {
                baylist.Add(baray[i]);
            }
            while (baylist.Count < 8)
            {
                baylist.Add(0);
            }
            output = BitConverter.ToUInt64(baylist.ToArray(), 0);
            return output.ToString();
        }

        static public string ByteArraytoHexString(byte[] bary)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bary)
            {
                // Two uppercase digits per byte with no separators, so the output can go straight
                // back into the hex parsers.
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        static public string StringToHEXAscii(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                // The byte cast keeps only the low 8 bits of each char.
                sb.Append(((byte)c).ToString("X2"));
            }
            return sb.ToString();
        }

        static public string HEXAsciiToString(string s)
        {
            s = s.Replace(" ", "");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < s.Length; i += 2)
            {
                char c = (char)Byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber);
                // A NUL byte is shown as the character '0'; a non-hex pair makes Byte.Parse throw.
                if (c == 0x00) c = '0';
                sb.Append(c);
            }
            return sb.ToString();
        }
        static public string MakePrintableString(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                // Characters below space or above 127 are shown as {0xNN}; 127 itself passes
                // through, and a char above 255 shows only its low byte.
                if (c < ' ' || c > 127)
                {
                    sb.Append("{0x");
                    sb.Append(((byte)c).ToString("X2"));
                    sb.Append("}");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        static public string BytesToDisplayString(IEnumerable<byte> bytes)
        {
            StringBuilder _string = new StringBuilder();
            foreach (byte bite in bytes)
            {
                // Same escaping rule as MakePrintableString, applied to raw bytes.
                if (bite < 32 || bite > 127)
                {
                    _string.Append("{0x");
                    _string.Append(bite.ToString("X2"));
                    _string.Append("}");
                }
                else
                {
                    _string.Append((char)bite);
                }
            }
            return _string.ToString();
        }

        static public string HexStringAddChecksum(string s)
        {
            List<byte> bytes = new List<byte>(SupportFunctions.HexStringToByteArray(s));
            byte checksum = 0;
            foreach (byte b in bytes)
            {
                checksum = (byte)(checksum + b);
            }
            // Two's-complement of the byte sum, so all bytes plus the checksum add to 0 mod 256;
            // "0102" sums to 3, adds 0xFD and returns "0102FD".
            checksum = (byte)(0 - checksum);
            bytes.Add(checksum);
            return SupportFunctions.ByteArraytoHexString(bytes.ToArray());
        }

        static public UInt32 HexStringToInt(string s)
        {
            // These parsers throw on empty, non-hex or out-of-range input; use the Try forms to
            // avoid exceptions.
            return UInt32.Parse(s, NumberStyles.HexNumber);
        }
        static public Byte HexStringToByte(string s)
        {
            return Byte.Parse(s, NumberStyles.HexNumber);
        }
        static public UInt16 HexStringToShort(string s)
        {
            return UInt16.Parse(s, NumberStyles.HexNumber);
        }

        static public UInt32 StringToInt(string s)
        {
            return UInt32.Parse(s);
        }
        static public Byte StringToByte(string s)
        {
            return Byte.Parse(s);
        }
        static public UInt16 StringToShort(string s)
        {
            return UInt16.Parse(s);
        }

        /// <summary>
        /// Captured once when the type is first used, so later culture changes do not reach the hex
        /// TryParse calls.
        /// </summary>
        static private CultureInfo ci = CultureInfo.CurrentCulture;
        static public bool TryHexStringToInt(string s, out UInt32 returnValue)
        {
            returnValue = 0;
            return UInt32.TryParse(s, NumberStyles.HexNumber, ci, out returnValue);
        }
        static public bool TryHexStringToByte(string s, out Byte returnValue)
        {
            returnValue = 0;
            return Byte.TryParse(s, NumberStyles.HexNumber, ci, out returnValue);
        }
        static public bool TryHexStringToShort(string s, out UInt16 returnValue)
        {
            returnValue = 0;
            return UInt16.TryParse(s, NumberStyles.HexNumber, ci, out returnValue);
        }

        static public bool TryStringToInt(string s, out UInt32 returnValue)
        {
            returnValue = 0;
            return UInt32.TryParse(s, out returnValue);
        }
        static public bool TryStringToByte(string s, out Byte returnValue)
        {
            returnValue = 0;
            return Byte.TryParse(s, out returnValue);
        }
        static public bool TryStringToShort(string s, out UInt16 returnValue)
        {
            returnValue = 0;
            return UInt16.TryParse(s, out returnValue);
        }

        internal static bool TryHEXAsciiToString(string response, out string returnValue)
        {
            returnValue = null;
            byte[] temp = null;
            if (TryHexStringToByteArray(response, out temp))
            {
                // Decodes the bytes the lenient "0x"-stripping parser read, so a NUL stays a NUL
                // here rather than HEXAsciiToString's '0'.
                StringBuilder sb = new StringBuilder();
                foreach (byte b in temp)
                {
                    char c = (char)b;
                    switch (c)
                    {
                        // NUL bytes are dropped, CR, LF and tab are kept, and any other control
                        // character fails the whole decode with returnValue left null.
                        case '\0':
                            continue;
                        case '\r':
                        case '\n':
                        case '\t':
                            break;
                        default:
                            if (Char.IsControl(c)) return false;
                            break;
                    }
                    sb.Append(c);
                }
                returnValue = sb.ToString();
                return true;
            }
            return false;
        }
    }

    public class Data_From_To
    {
        public uint _SourceAddress;
        public uint _DestinationAddress;
        public byte[] _Data;

        /// <summary>
        /// Returns a fresh list each call, so callers can fill the blocks' data without affecting
        /// other callers.
        /// </summary>
        static public List<Data_From_To> InitializeSaveAndRestoreDataBlocks()
        {
            return new List<Data_From_To>() {
                new Data_From_To(0x07C000, 0x040000, 2), 
                new Data_From_To(0x07C012, 0x04008E, 140), 
                new Data_From_To(0x07C100, 0x04011A, 28), 
                new Data_From_To(0x07C200, 0x040138, 128), 
                new Data_From_To(0x07C280, 0x0401B8, 128), 
                new Data_From_To(0x07C002, 0x07C002, 15)
                };
        }

        private Data_From_To(uint SourceAddress, uint DestinationAddress, uint length)
        {
            this._SourceAddress = SourceAddress;
            this._DestinationAddress = DestinationAddress;
            this._Data = new byte[length];
            // Fills data with a repeating digit pattern: after '8' is stored b reaches '9' and
            // resets, so the cycle is "012345678" and '9' never appears; a length of 2 gives "01".
            byte b = (byte)'0';
            for (int i = 0; i < this._Data.Length; i++)
            {
                _Data[i] = b++;
                if (b == '9') b = (byte)'0';
            }
        }
    }
}
