/*
 * Boot command 0xB that carries data and a target address, using the same layout as the
 * write-memory command: Length at offset 4, Address at 6 and the data from offset 10.
 */
using System;

namespace Scanalyzer.Boot
{
    public class ProgramDevice : BootCommand
    {
        /// <summary>
        /// Length must be stored before Data, because the Data setter and getter both use Length as
        /// the byte count; the payload of 6 + data.Length bytes leaves room for all three fields.
        /// </summary>
        public ProgramDevice(byte[] data, UInt32 address) : base(0xB, 6 + data.Length)
        {
            Command = 0xB;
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
            get { return GetBytes(10, Length); }
            set { SetBytes(10, value, Length); CalculateAndStoreChecksum(); }
        }
    }
}
