/*
 * Boot command 0x7 with a one-byte payload at offset 4 that holds the block number.
 */
namespace Scanalyzer.Boot
{
    public class EraseBlock : BootCommand
    {
        public EraseBlock() : base(0x7, 1) {}
        public EraseBlock(byte block) : base(0x7, 1)
        {
            Block = block;
        }

        public byte Block
        {
            get { return GetByte(4); }
            set { SetByte(4, value); CalculateAndStoreChecksum(); }
        }
    }
}
