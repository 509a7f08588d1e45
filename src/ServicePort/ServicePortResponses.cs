/*
 * Interprets replies from the service port. BEL_Message, NAK_Message and ACK_Message are one-byte
 * messages holding 0x07, 0x15 and 0x06. The other classes wrap a received ByteMessage in a
 * ServicePortResponse and read fields from offset 2 onward, with spans derived from Size. Several
 * of them decode repeated records: three-byte interface entries with a validity flag, two-byte
 * interface-to-block pairs, or a status letter mapped to a description.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Scanalyzer.TestPortCommandsNameSpace
{
    #region Non Response Responses
    public class BEL_Message : ByteMessage
    {
        public BEL_Message() : base(1) { DataBytes[0] = (byte)'\a'; }
    }
    #endregion

    #region Short Responses
    public class NAK_Message : ByteMessage
    {
        public NAK_Message() : base(1) { DataBytes[0] = (byte) 0x15; }
    }

    public class ACK_Message : ByteMessage
    {
        public ACK_Message() : base(1) { DataBytes[0] = 0x06; }
    }
    #endregion

    public class ReadMemoryResponse : ServicePortResponse
    {
        public ReadMemoryResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public byte[] MemoryBytes
        {
            // Same span as ReadConfigResponse's raw bytes: offset 2, with Size - 1 as the second
            // argument.
            get { return this.GetBytes(2, this.Size-1); }
        }
    }

    public class ReadConfigResponse : ServicePortResponse
    {
        public ReadConfigResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        /// <summary>
        /// The typed views below all start at offset 2 and overlap; which one is meaningful depends
        /// on the width of the config item that was read.
        /// </summary>
        public byte[] TagItem_bytes
        {
            get { return this.GetBytes(2, this.Size - 1); }
        }

        public string TagItem_string
        {
            get { return this.GetString(2, this.Size - 1); }
        }

        public byte TagItem_byte
        {
            get { return this.GetByte(2); }
        }

        public UInt16 TagItem_ushort
        {
            get { return this.GetUInt16(2); }
        }

        public UInt32 TagItem_uint
        {
            get { return this.GetInt(2); }
        }

        public UInt64 TagItem_uint64
        {
            get { return this.GetUInt64(2); }
        }
    }

    public class ReadInterfaceResponse : ReadConfigResponse
    {
        public ReadInterfaceResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public UInt16 InterfaceItem
        {
            // The two-byte view, matching the 2-byte value that WriteInterface sends.
            get { return this.TagItem_ushort; }
        }
    }

    #region Mosaic Configuration
    public class MosaicConfigTouchResponse : ServicePortResponse
    {
        public MosaicConfigTouchResponse(ByteMessage byteMessage) : base(byteMessage) { }

        public String ConfigurationStatus
        {
            get
            {
                // The byte at offset 2 is compared as a character, case-sensitively, so 'H' and
                // 'h' give different texts. Any other value falls to the default; 0x5A gives "Byte
                // Returned: 5A".
                char character = (char)this.GetByte(2);
                switch (character)
                {
                    case 'L':
                        return "Label Programming Change";
                    case 'H':
                        return "POS Host Change";
                    case 'A':
                        return "Autorun File Change";
                    case 'S':
                        return "Service Port Change";
                    case 'h':
                        return "Host Download Change";
                    case 'f':
                        return "Factory Settings (No Change)";
                    default:
                        return String.Format("Byte Returned: {0:X2}", (byte)character);
                }
            }
        }
    }
    #endregion

    public class ReadConfigurationBlockResponse : ServicePortResponse
    {
        public ReadConfigurationBlockResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public UInt16 CmdID
        {
            get { return this.GetUInt16(2); }
        }

        public bool NoMoreBlocks
        {
            // A reply of exactly size 3 marks the end of the blocks; otherwise CmdID sits at
            // offset 2 and the items start at offset 4.
            get { return 3 == this.Size; }
        }

        public byte[] GetConfigItems
        {
            get { return this.GetBytes(4, this.Size - 3); }
        }
    }


    public class ReadInterfaceAndBlockInformationResponse : ServicePortResponse
    {
        public ReadInterfaceAndBlockInformationResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public List<UInt16> ValidInterfaces()
        {
            List<UInt16> validInterfaces = new List<ushort>();
            // Entries are three bytes: interface high byte, low byte, then a flag. Only flag value
            // 1 is kept, and the i + 2 bound skips a trailing partial entry. Example: 00 05 01 00
            // 07 00 returns [5].
            byte[] bytes = this.GetBytes(2, this.Size - 1);
            for (int i = 0; i + 2 < bytes.Length; i += 3)
            {
                UInt16 interfaceItem = bytes[i];
                interfaceItem <<= 8;
                interfaceItem |= bytes[i + 1];

                if (1 == bytes[i + 2])
                {
                    validInterfaces.Add(interfaceItem);
                }
            }

            return validInterfaces;
        }
    }

    public class ReadValidIFTypesAndConfigBlocksResponse : ServicePortResponse
    {
        public ReadValidIFTypesAndConfigBlocksResponse(ByteMessage byteMessage) :
            base(byteMessage)
        {
        }

        public Dictionary<UInt16, byte> GetInterfaceToBlocks()
        {
            Dictionary<UInt16, byte> ifToBlocks = new Dictionary<UInt16, byte>();
            byte[] bytes = this.GetBytes(2, this.Size - 1);
            // Pairs are an interface byte then a count byte, with the interface widened to a
            // UInt16 key, and a trailing odd byte is skipped. A repeated interface byte makes
            // Dictionary.Add throw ArgumentException. Example: 01 03 02 00 maps 1 to 3 and 2 to 0.
            for (int i = 0; i + 1 < bytes.Length; i += 2)
            {
                UInt16 interfaceItem = bytes[i];
                byte fragsLeft = bytes[i + 1];

                ifToBlocks.Add(interfaceItem, fragsLeft);
            }

            return ifToBlocks;
        }
    }

    public class ReadSerialResponse : ServicePortResponse
    {
        public ReadSerialResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {

        }

        public string Serial
        {
            // Serial and Model decode the same span as text: offset 2, with Size - 1 as the second
            // argument.
            get { return this.GetString(2, this.Size - 1); }
        }
    }

    public class ReadModelResponse : ServicePortResponse
    {
        public ReadModelResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {

        }

        public string Model
        {
            get { return this.GetString(2, this.Size - 1); }
        }
    }
}
