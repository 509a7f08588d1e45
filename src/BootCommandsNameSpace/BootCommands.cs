using System;
using System.Collections.Generic;

namespace Scanalyzer.BootCommandsNameSpace
{
    /// <summary>
    /// Basic Boot commands class
    /// Instansiate this to do any of the Boot Commands operations 
    /// </summary>
    public class BootCommands : Scanalyzer.MglMessage
    {
        /// <summary>
        /// Wraps a received message without rebuilding or rechecking its frame.
        /// </summary>
        public BootCommands(Scanalyzer.ByteMessage message) : base(message) { }

        /// <summary>
        /// Frame layout: byte 0 is the header 0x01, bytes 1-2 hold Size, byte 3 holds the command,
        /// then `length` payload bytes, then one trailing byte. Size is the payload length plus 2.
        /// For example, EraseBlock has a 1-byte payload, so its frame is 6 bytes with Size 3.
        /// </summary>
        protected BootCommands(byte _Command, int length) : base(4 + length + 1)
        {
            this.Header = 0x01;
            this.Size = (ushort)(2 + length);
            this.Command = _Command;
            // Every field setter recomputes the checksum, so the frame stays consistent whichever
            // field changes last.
            this.CalcAndStoreCheckSum();
        }

        public byte Header
        {
            get
            {
                return GetByte(0);
            }
            set
            {
                SetByte(0, value);
                CalcAndStoreCheckSum();
            }
        }

        public UInt16 Size
        {
            get
            {
                return GetUInt16(1);
            }
            set
            {
                SetUInt16(1, value);
                CalcAndStoreCheckSum();
            }
        }

        public byte Command
        {
            get
            {
                return GetByte(3);
            }
            set
            {
                SetByte(3, value);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// The Reset System boot command class
    /// Instansiate this to do any of the Reset System Boot Command operations
    /// </summary>
    public class ResetSystem : BootCommands
    {
        public ResetSystem() : base( (byte)0x02, 0) { }
    }

    /// <summary>
    /// The Read Interface Parameters boot command class
    /// Instansiate this to do any of the Read Interface Parameters Boot Command operations
    /// </summary>
    public class ReadInterfaceParameters : BootCommands
    {
        public ReadInterfaceParameters() : base((byte)0x03, 0) { }
    }

    /// <summary>
    /// The Set Boot Baud rate boot command class
    /// Instansiate this to do any of the Set Boot Baud Rate Command operations
    /// </summary>
    public class SetBootBaudRate : BootCommands
    {
        /// <summary>
        /// The baud rate selects the command byte itself, and the frame carries no payload.
        /// </summary>
        public SetBootBaudRate(int baud) : base(GetBaudInterpretationCmd(baud), 0) { }

        /// <summary>
        /// Returns the Specific command for the provided baud rate
        /// </summary>
        /// <param name="BaudRate">the baud that is to be used</param>
        /// <returns>the specific command to set the boot baud rate</returns>
        private static Byte GetBaudInterpretationCmd(Int32 BaudRate)
        {
            // An unlisted rate such as 14400 does not throw. It yields command 0x00.
            switch (BaudRate)
            {
                case 9600:
                    return 0x14;
                case 19200:
                    return 0x15;
                case 38400:
                    return 0x16;
                case 57600:
                    return 0x17;
                case 115200:
                    return 0x18;
                case 230400:
                    return 0x20;
                case 460800:
                    return 0x21;
                case 921600:
                    return 0x22;
                default:
                    return 0x00;
            }
        }
    }

    /// <summary>
    /// The Erase Block boot command class
    /// Instansiate this to do any of the Erase Block Boot Commands operations
    /// </summary>
    public class EraseBlock : BootCommands
    {
        public EraseBlock() : base((byte)0x07, 01) { }
        /// <summary>
        /// The block number is the single payload byte at offset 4.
        /// </summary>
        public EraseBlock(byte block) : base((byte)0x07, 01) { Block = block; }

        public byte Block
        {
            get
            {
                return GetByte(4);
            }
            set
            {
                SetByte(4, value);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// The Read Memory boot command class
    /// Instansiate this to do any of the Read Memory Boot Commands operations
    /// </summary>
    public class BootReadMemory : BootCommands
    {
        /// <summary>
        /// The payload holds Length at bytes 4-5 and Address at bytes 6-9, giving an 11-byte frame.
        /// </summary>
        public BootReadMemory() : base((byte)0x0C, 6) { }

        public UInt16 Length
        {
            get
            {
                return GetUInt16(4);
            }
            set
            {
                SetUInt16(4, value);
                CalcAndStoreCheckSum();
            }
        }

        public UInt32 Address
        {
            get
            {
                return GetInt(6);
            }
            set
            {
                SetInt(6, value);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// The Write Memory boot command class
    /// Instansiate this to do any of the Write Memory Boot Commands operations
    /// </summary>
    public class BootWriteMemory : BootCommands
    {
        /// <summary>
        /// The frame is sized from data.Length. For example, 16 data bytes give a 27-byte frame
        /// with Size 24.
        /// </summary>
        public BootWriteMemory(Byte[] data, UInt32 address) : base((byte)0x0D, 6 + data.Length)
        {
            // Length must be set before Data, because the Data setter copies only Length bytes.
            // The UInt16 cast wraps lengths above 65535.
            Length = (UInt16)data.Length;
            Address = address;
            Data = data;
        }

        public UInt16 Length
        {
            get
            {
                return GetUInt16(4);
            }
            set
            {
                SetUInt16(4, value);
                CalcAndStoreCheckSum();
            }
        }

        public UInt32 Address
        {
            get
            {
                return GetInt(6);
            }
            set
            {
                SetInt(6, value);
                CalcAndStoreCheckSum();
            }
        }

        public Byte[] Data
        {
            get
            {
                return GetBytes(10, Length);
            }
            set
            {
                SetBytes(10, value, Length);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// The Program Device memory boot command class
    /// Instansiate this to do any of the Program Device Boot Commands operations
    /// </summary>
    public class ProgramDevice : BootCommands
    {
        /// <summary>
        /// Same layout as BootWriteMemory, using command 0x0B: Length at 4, Address at 6, data from
        /// offset 10.
        /// </summary>
        public ProgramDevice(Byte[] data, UInt32 address) : base((byte)0x0B, 6 + data.Length)
        {
            Command = 0x0B;
            Length = (UInt16)data.Length;
            Address = address;
            Data = data;
        }

        public UInt16 Length
        {
            get
            {
                return GetUInt16(4);
            }
            set
            {
                SetUInt16(4, value);
                CalcAndStoreCheckSum();
            }
        }

        public UInt32 Address
        {
            get
            {
                return GetInt(6);
            }
            set
            {
                SetInt(6, value);
                CalcAndStoreCheckSum();
            }
        }

        public Byte[] Data
        {
            get
            {
                return GetBytes(10, Length);
            }
            set
            {
                SetBytes(10, value, Length);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// Base Boot Command Responses class
    /// Instansiate whenever a boot command response is to be generated based of a message
    /// </summary>
    public class BootCMDResponses : Scanalyzer.MglMessage
    {
        public BootCMDResponses(Scanalyzer.MglMessage message) : base(message) { }

        public byte Header
        {
            get
            {
                return GetByte(0);
            }
            set
            {
                SetByte(0, value);
                CalcAndStoreCheckSum();
            }
        }
    }

    /// <summary>
    /// Class Instansiated whenever a Read Interface Parameters Boot Command is recieved to parse the message
    /// </summary>
    public class InterfaceParameters : BootCMDResponses
    {
        /// <summary>
        /// Reply layout: bytes 3-8 are single-byte fields, 9-16 an 8-character firmware ID, and
        /// 17-18 the maximum message size. From offset 0x13 come one 4-byte start address per
        /// block, then a 4-byte end address, then one type byte per block. For example, with 3
        /// blocks the starts are at 19, 23 and 27, the end is at 31, and the types are at 35-37.
        /// </summary>
        public InterfaceParameters(BootCMDResponses message) : base(message) { }

        public byte ManufacturerIdentifier
        {
            get { return GetByte(3); }
        }
 
        public byte DeviceIdentifier
        {
            get { return GetByte(4); }
        }
 
        public byte LogicalBootBlockNumber
        {
            get { return GetByte(5); }
        }
 
        public byte NumberOfBlocksInDevice
        {
            get { return GetByte(6); }
        }
 
        public byte VersionOfInterface
        {
            get { return GetByte(7); }
        }
 
        public byte Mode
        {
            get { return GetByte(8); }
        }
 
        public String FirmwareIdentifier
        {
            get { return GetString(9, 8); }
        }
 
        public ushort MaxMessageSize
        {
            get { return GetUInt16(17); }
        }
 
        public List<int> StartAddresses
        {
            get 
            {
                List<int> returnValue = new List<int>();
                byte offset = 0x13;
                // Zero blocks gives an empty list.
                for (byte index = 0; index < NumberOfBlocksInDevice; index++)
                {
                    returnValue.Add((int)GetInt(index * 4 + offset));
                }

                return returnValue;
            }
        }

        public int EndAddress
        {
            get 
            {
                byte offset = (byte)(0x13 + (NumberOfBlocksInDevice * 4));
                return (int)GetInt(offset);
            }
        }

        public List<byte> BlockType
        {
            get 
            {
                List<byte> returnValue = new List<byte>();
                // Skips the start addresses plus the end address, hence the + 1.
                byte offset = (byte)(0x13 + ((NumberOfBlocksInDevice + 1) * 4));
                for (byte index = 0; index < NumberOfBlocksInDevice; index++)
                {
                    returnValue.Add(GetByte(index + offset));
                }

                return returnValue;
            }
        }
    }
}
