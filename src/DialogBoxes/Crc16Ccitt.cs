/*
 * Computes a 16-bit CRC with the CCITT polynomial, table-driven and most significant bit first,
 * over a byte array or over the ASCII bytes of a string. A constructor fills a 256-entry lookup
 * table and stores the starting CRC value, and every ComputeChecksum call then folds one input
 * byte per table lookup, starting again from that stored value.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Scanalyzer.DialogBoxes
{
    /// <summary>
    /// Performs calculation of CRC16 CCITT for a file or string
    /// Initial values applied: 
    ///   CRC16 CCITT 0
    ///   CRC16 CCITT 1D0F
    ///   CRC16 XModem 0000 
    /// Ploynomial x16+x12+x5+1
    /// </summary>
    /// <seealso cref="http://www.codeproject.com/Articles/26415/Crc-and-Md-File-Hashcode-Generator"/>
    /// <seealso cref="http://www.codeproject.com/Articles/27457/CRC-Generator"/>
    /// <seealso cref="http://stackoverflow.com/questions/5868280/c-and-c-sharp-crc-calculation"/>
    public class Crc16Ccitt
    {
        /// <summary>
        /// 4129 is 0x1021, the x16+x12+x5+1 polynomial with the x16 term left implicit.
        /// </summary>
        const ushort poly = 4129;
        ushort initialValue = 0;

        public string ComputeChecksum(string bytes)
        {
            // The result is formatted as four uppercase hex digits, zero-padded.
            return ComputeChecksum(Encoding.ASCII.GetBytes(bytes)).ToString("X4");
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            // Each call starts from the stored initial value, so an empty array returns exactly
            // that value.
            ushort crc = this.initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The high byte of the running CRC, XORed with the input byte, selects the table
                // entry, and the low byte shifts up into the high byte.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            // BitConverter lays out the two CRC bytes in the platform's byte order, not a fixed
            // one.
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }

        // default CRC-CCITT zero intial value
        // using X25 table + function
        private ushort[] table = new ushort[256];
        public Crc16Ccitt()
        {
            InitTable(0x0000);
        }

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            InitTable((ushort)initialValue);
        }

        /// <summary>
        /// The table entries depend only on the polynomial; the initial value is just stored for
        /// later use. The table array is already allocated by its field initializer before this
        /// runs.
        /// </summary>
        private void InitTable(ushort initialValue)
        {
            this.initialValue = initialValue;
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    // Worked example for i = 1: a is 0x0100 and reaches bit 15 only on the last
                    // pass, so table[1] becomes 0 << 1 ^ 0x1021 = 0x1021.
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
    }
}
