/*
 * Boot command 0xD that carries the data to write, placed after the Length and Address fields.
 */
using System;

namespace Scanalyzer.Boot
{
    public class BootWriteMemory : BootCommand
    {
        /// <summary>
        /// The payload is 6 + data.Length bytes: 2 for Length, 4 for Address, then the data. Length
        /// is set before Data because the Data setter copies only Length bytes.
        /// </summary>
        public BootWriteMemory(byte[] data, UInt32 address) : base(0xD, 6 + data.Length)
        {
            Length = (UInt16)data.Length;
            Address = address;
            Data = data;
        }

        public UInt16 Length
        {
            get { return GetUInt16(4); }
            set { SetUInt16(4, value); CalculateAndStoreChecksum(); }
        }

        public UInt32 Address
        {
            get { return GetInt(6); }
            set { SetInt(6, value); CalculateAndStoreChecksum(); }
        }

        public byte[] Data
        {
            // The data starts at offset 10, right after Length (offsets 4–5) and Address (offsets
            // 6–9).
            get { return GetBytes(10, Length); }
            set { SetBytes(10, value, Length); CalculateAndStoreChecksum(); }
        }
    }
}
