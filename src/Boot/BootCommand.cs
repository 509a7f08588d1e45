/*
 * Builds boot command frames on top of ScannerMessage with a header byte, a 16-bit Size at offset
 * 1, a command byte at offset 3 and then the payload; every setter recomputes the checksum.
 */
using System;

namespace Scanalyzer.Boot
{
    public class BootCommand : ScannerMessage
    {
        public BootCommand(ByteMessage message) : base(message) { }
        /// <summary>
        /// The buffer holds 4 + length + 1 bytes and Size is 2 + length, so a command with no
        /// payload gets a 5-byte buffer with Size 2.
        /// </summary>
        protected BootCommand(byte command, int length) : base(4 + length + 1)
        {
            Header = (byte)1;
            Size = (UInt16)(2 + length);
            Command = command;
            CalculateAndStoreChecksum();
        }

        public byte Header
        {
            get { return GetByte(0); }
            set { SetByte(0, value); CalculateAndStoreChecksum(); }
        }

        public UInt16 Size
        {
            get { return GetUInt16(1); }
            set { SetUInt16(1, value); CalculateAndStoreChecksum(); }
        }

        public byte Command
        {
            get { return GetByte(3); }
            set { SetByte(3, value); CalculateAndStoreChecksum(); }
        }
    }
}
