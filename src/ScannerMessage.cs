/*
 * Scanner message whose final byte is a checksum, chosen so that all bytes of the message,
 * checksum included, add up to zero modulo 256.
 */
namespace Scanalyzer
{
    public class ScannerMessage : ByteMessage
    {
        public ScannerMessage() : base() { }
        public ScannerMessage(int length) : base(length) { }
        public ScannerMessage(ByteMessage byteMessage) : base(byteMessage) { }

        public ScannerMessage Clone()
        {
            return (ScannerMessage)base.Clone();
        }

        public byte Checksum
        {
            get
            {
                return this.DataBytes[this.DataBytes.Length - 1];
            }
            set
            {
                this.DataBytes[this.DataBytes.Length - 1] = value;
            }
        }

        public void CalculateAndStoreChecksum()
        {
            byte checksum = 0;
            for (int i = 0; i < DataBytes.Length - 1; ++i)
            {
                checksum += DataBytes[i];
            }

            // Two's-complement negation of the sum of every byte before the last: bytes 01 02 sum
            // to 3, 3 XOR FF is FC, plus one is FD, and 3 + FD wraps to 00.
            this.Checksum = (byte)((byte)(checksum ^ (byte)0xFF) + 1);
        }
    }
}
