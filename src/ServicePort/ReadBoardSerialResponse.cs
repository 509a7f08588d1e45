
/*
 * Reads the board serial number as text from a service port reply.
 */
namespace Scanalyzer.TestPortCommandsNameSpace
{
    public class ReadBoardSerialResponse : ServicePortResponse
    {
        public ReadBoardSerialResponse(ByteMessage byteMessage): base(byteMessage)
        {

        }

        public string BoardSerial
        {
            // Reads Size - 1 characters starting at offset 2; for Size 11, that is 10 characters.
            get { return GetString(2, Size - 1); }
        }
    }
}
