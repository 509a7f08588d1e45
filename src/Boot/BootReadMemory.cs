/*
 * Boot command 0xC whose 6-byte payload is a 16-bit Length at offset 4 followed by a 32-bit
 * Address at offset 6.
 */
using System;

namespace Scanalyzer.Boot
{
    public class BootReadMemory : BootCommand
    {
        public BootReadMemory() : base(0xC, 6 ) { }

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
    }
}
