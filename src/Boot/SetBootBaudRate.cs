/*
 * Boot command with no payload whose command byte itself encodes the baud rate.
 */
namespace Scanalyzer.Boot
{
    public class SetBootBaudRate : BootCommand
    {
        public SetBootBaudRate(int baud) : base(GetBaudInterpretationCmd(baud), 0) { }

        /// <summary>
        /// Maps a supported rate to its command byte; for example, 115200 gives 0x18. Any rate not
        /// listed gives 0, so the command byte is then 0.
        /// </summary>
        private static byte GetBaudInterpretationCmd(int baud)
        {
            switch (baud)
            {
                case 9600: return 0x14;
                case 19200: return 0x15;
                case 38400: return 0x16;
                case 57600: return 0x17;
                case 115200: return 0x18;
                case 230400: return 0x20;
                case 460800: return 0x21;
                case 921600: return 0x22;
                default: return 0;
            }
        }
    }
}
