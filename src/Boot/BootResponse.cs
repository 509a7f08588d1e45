
/*
 * Reads fields of a received boot reply by reusing the bytes of an existing ScannerMessage.
 */
namespace Scanalyzer.Boot
{
    public class BootResponse : ScannerMessage
    {
        public BootResponse(ScannerMessage scannerMessage) : base((ByteMessage)scannerMessage)
        {}

        public byte Header
        {
            get { return GetByte(0); }
            set { SetByte(0, value); CalculateAndStoreChecksum(); }
        }
    }
}
