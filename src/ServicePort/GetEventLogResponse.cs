
/*
 * Decodes one event log record from a service port reply, formatting the codes and event data as
 * hex text. The value of Size selects between two layouts. When Size is 13, the additional data is
 * 2 bytes, so Hours and EventCount move 2 bytes earlier than in the longer layout.
 */
namespace Scanalyzer.TestPortCommandsNameSpace
{
    public class GetEventLogResponse : ServicePortResponse
    {
        public GetEventLogResponse(ByteMessage byteMessage) : base(byteMessage)
        {

        }

        public bool LastRecord
        {
            // A Size below 13 marks the reply as the last record. Size 13 itself is not the last
            // record.
            get { return 13 > Size; }
        }
        public string TypeOfCode
        {
            get { return GetByte(2).ToString("X2"); }
        }

        public string Module
        {
            get { return GetByte(3).ToString("X2"); }
        }
        public string ModuleCode
        {
            get { return GetByte(4).ToString("X2"); }
        }

        public string EventData
        {
            get { return GetInt(5).ToString("X8"); }
        }

        public string AdditionalEventData
        {
            get
            {
                // If Size is not 13, a 4-byte value is read at offset 9; if Size is 13, a 2-byte
                // value is read there.
                if (13 != Size)
                {
                    return GetInt(9).ToString("X");
                }
                else
                {
                    return GetUInt16(9).ToString("X");
                }
            }
        }

        public string Hours
        {
            get
            {
                // Hours is at offset 13 after 4 bytes of additional data, or at offset 11 after 2
                // bytes.
                if (13 != Size)
                {
                    return GetUInt16(13).ToString(); 
                }
                else
                {
                    return GetUInt16(11).ToString();
                }
            }
        }

        public string EventCount
        {
            get
            {
                if (13 != Size)
                {
                    return GetByte(15).ToString();
                }
                else
                {
                    return GetByte(13).ToString();
                }
            }
        }
    }
}
