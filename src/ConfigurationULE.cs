/*
 * Holds a ULE text block and its version, and converts it between file text, raw bytes and hex
 * records. ParseData reads the same eight-byte block that GenerateHeader writes at address zero: a
 * four-byte identifier, a two-byte big-endian length that counts the text plus two, and two line
 * feeds. Because that block takes the first eight bytes, GetRecords places the text from address 8
 * onward. Text from a file passes through ParseULEString before it is stored.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Scanalyzer
{
    public class ConfigurationULE
    {
        public ULEVersion Version;
        public string ULEText = "";

        /// <summary>
        /// Private, so instances come only from Clone, LoadFromFile and ParseData.
        /// </summary>
        private ConfigurationULE() { ; }

        public ConfigurationULE Clone()
        {
            ConfigurationULE c = new ConfigurationULE();
            c.ULEText = String.Copy(this.ULEText);
            c.Version = this.Version;
            return c;
        }

        /// <summary>
        /// Yields the header first, then one record for each 32-character slice of the text. For 70
        /// characters the slices sit at addresses 8, 40 and 72, with lengths 32, 32 and 6, and the
        /// loop ends when remaining goes from 6 to -26. Empty text yields only the header.
        /// </summary>
        public IEnumerable<String> GetRecords()
        {
            yield return GenerateHeader();

            ushort length = 32;
            ushort addr = 8;

            int remaining = this.ULEText.Length;

            while (remaining > 0)
            {
                yield return GenerateRecord(addr, length);

                remaining -= length;
                addr += length;
            }
        }

        string GenerateHeader()
        {
            StringBuilder ret_val = new StringBuilder();

            ret_val.Append("7FF8"); // header

            // Address Bytes
            ret_val.Append("0000"); // address 0000
            ret_val.Append("0008"); // length 0x8

            // ULE Identifier
            if (this.Version == ULEVersion.ULEVersion1)
            {
                ret_val.Append("554C452A");// ULE*
            }
            else if (this.Version == ULEVersion.ULEVersion2)
            {
                ret_val.Append("554C4532");// ULE2
            }
            else
            {
                throw new Exception("Invalid ULE Version.");
            }

            // Amount of text in the ULE portion. +2 for the delimiter
            ret_val.Append((this.ULEText.Length + 2).ToString("X4"));

            // Lf Lf after ULE is a delimitter...
            ret_val.Append("0A0A");

            return SupportFunctions.HexStringAddChecksum(ret_val.ToString());
        }

        /// <summary>
        /// The address is the text offset plus 8, since the eight-byte header block fills addresses
        /// 0 to 7.
        /// </summary>
        string GenerateRecord(UInt16 address, UInt16 length)
        {
            StringBuilder ret_val = new StringBuilder();

            ret_val.Append("7FF8"); // header

            // Address Bytes
            ret_val.Append(address.ToString("X4"));

            // Ensure we don't over rip text
            if ((address - 8 + length) > this.ULEText.Length)
            {
                // Shortens the last slice so Substring stays inside the text. For example, address
                // 72 with 70 characters gives 70 - 64 = 6.
                length = (ushort)(this.ULEText.Length - (address - 8));
            }

            // byte length
            ret_val.Append(length.ToString("X4"));

            // Text Data
            string ascii = this.ULEText.Substring(address - 8, length);
            ret_val.Append(SupportFunctions.StringToHEXAscii(ascii));

            return SupportFunctions.HexStringAddChecksum(ret_val.ToString());
        }

        public static ConfigurationULE LoadFromFile(string text, ULEVersion version)
        {
            string ULE = ParseULEString(text);
            // Null comes back only for null input. Any other text yields a container, even when
            // nothing survives filtering.
            if (ULE == null) return null;

            var ret_val = new ConfigurationULE();
            ret_val.ULEText = ULE;
            ret_val.Version = version;

            return ret_val;
        }

        public static string ParseULEString(string text)
        {
            if (text == null) return null;

            var sb = new StringBuilder();
            int line_len = 0;

            foreach (char tmp in text)
            {
                // Keeps printable ASCII plus tab, line feed and carriage return, and drops every
                // other character.
                if (tmp >= 32 && tmp < 127 || tmp == '\t' || tmp == '\n' || tmp == '\r')
                {
                    sb.Append(tmp);
                }
            }

            // terminators: line feeds up to the next multiple of four
            line_len = (4 - sb.Length % 4) % 4;
            // With 10 kept characters, (4 - 2) % 4 adds two line feeds. With 12, the outer modulo
            // makes the count zero instead of four.
            for (int term = 0; term < line_len; term++)
            {
                sb.Append('\n');
            }
            
            return sb.ToString();
        }

        public static ConfigurationULE ParseData(byte[] bytes)
        {
            try
            {
                if (bytes == null || bytes.Length < 8)
                {
                    return null;
                }
                var ret_val = new ConfigurationULE();

                if (bytes[0] != 'U' || bytes[1] != 'L' || bytes[2] != 'E')
                {
                    return null;
                }
                if (bytes[3] == '*')
                {
                    ret_val.Version = ULEVersion.ULEVersion1;
                }
                else if (bytes[3] == '2')
                {
                    ret_val.Version = ULEVersion.ULEVersion2;
                }
                else
                {
                    return null;
                }

                UInt16 length = 0;
                length = bytes[4];
                // Big-endian, so bytes 0x00 0x0E give 14. That count includes the two delimiter
                // line feeds, so 12 text characters are read from offset 8.
                length = (UInt16)((length << 8) | bytes[5]);

                if (bytes[6] != 0x0A || bytes[7] != 0x0A)
                {
                    return null;
                }

                // Check for buffer overrun
                if (bytes.Length - 6 - length < 0)
                {
                    // Needs at least 6 + length bytes, which is the 8 header bytes plus length - 2
                    // text bytes.
                    return null;
                }

                // Decodes with the system's default code page.
                ret_val.ULEText = Encoding.Default.GetString(bytes, 8, length - 2);

                return ret_val;
            }
            catch(Exception e)
            {
                // Any exception thrown while decoding is logged and returns null, the same result
                // as every other rejected input.
                Logger Log = new Logger("ConfigurationULE");
                Log.Error(e);
                return null;
            }
        }

        public UInt16 ByteSize
        {
            get { return (ushort)this.ULEText.Length; }
        }
    }
}
