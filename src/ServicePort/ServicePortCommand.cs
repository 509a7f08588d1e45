/*
 * Builds the byte messages sent to the scanner's service port, one class per command. Most classes
 * pass a 16-bit command code and a payload length to TestPortCommands, then fill payload fields
 * starting at offset 4 through property setters. Each such setter except ReadMemory.ByteSize
 * recalculates the trailing checksum after it writes, so the message stays consistent whichever
 * field changed last. The remaining classes pass a complete short byte sequence instead, with any
 * 16-bit argument appended high byte first. Constructors that set several fields rely on the last
 * checksum update covering every earlier write.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scanalyzer.TestPortCommandsNameSpace
{
    public class EnterTestPortExtendedMode : TestPortCommands
    {
        /// <summary>
        /// The three mode commands share the bytes 0, 9 and differ only in the third: 1 here, 2 for
        /// ExitTestPortExtendedMode and 0 for EnterTestPortShortFormatMode.
        /// </summary>
        public EnterTestPortExtendedMode()
            : base(new byte[] { 0, 9, 1 })
        {
        }
    }

    public class ExitTestPortExtendedMode : TestPortCommands
    {
        public ExitTestPortExtendedMode()
            : base(new byte[] { 0, 9, 2 })
        {
        }
    }

    public class EnterTestPortShortFormatMode : TestPortCommands
    {
        public EnterTestPortShortFormatMode()
            : base(new byte[] { 0, 9, 0 })
        {
        }
    }

    //Service Port Command for retrieval of the self test status
    public class GetSelfTestStatus : TestPortCommands
    {
        public GetSelfTestStatus() : base((ushort)0x70, 0)
        {
        }
    }

    public class WriteConfig : TestPortCommands
    {
        /// <summary>
        /// Re-wraps an existing command, passed to the base as a ScannerMessage, so the WriteConfig
        /// accessors below can read its config item and value.
        /// </summary>
        public WriteConfig(TestPortCommands servicePortCommand)
            : base((ScannerMessage)servicePortCommand)
        {
        }

        /// <summary>
        /// The payload is 2 bytes of config item at offset 4 followed by the value, so a 2-byte
        /// value makes a 4-byte payload. A null configValue fails while the base arguments are
        /// still being evaluated.
        /// </summary>
        public WriteConfig(ushort configItem, byte[] configValue)
            : base((ushort)0x10, 2 + configValue.Length)
        {
            this.ConfigItem = configItem;
            this.ConfigValue = configValue;
        }

        public ushort ConfigItem
        {
            get { return this.GetUInt16(4); }
            set
            {
                this.SetUInt16(4, value);
                CalculateAndStoreChecksum();
            }
        }

        public byte[] ConfigValue
        {
            get
            {
                List<byte> configItems = new List<byte>();
                // Stops before the last byte, so the checksum is never returned as part of the
                // value.
                for (int i = 6 + TestPortCommands.ExtraBytes; i < this.DataBytes.Length-1; ++i)
                {
                    configItems.Add(this.DataBytes[i]);
                }

                return configItems.ToArray();
            }
            set
            {
                // Array.CopyTo throws ArgumentException if the value runs past the end of
                // DataBytes. A value shorter than the payload leaves the later bytes unchanged,
                // and those still appear in the getter's result.
                value.CopyTo(this.DataBytes, 6 + TestPortCommands.ExtraBytes);
                CalculateAndStoreChecksum();
            }
        }

        public byte ConfigValueByte
        {
            // The fixed-size accessors use offset 6, while ConfigValue adds
            // TestPortCommands.ExtraBytes; the two agree only when that is zero.
            get { return this.GetByte(6); }
            set 
            {
                this.SetByte(6, value);
                CalculateAndStoreChecksum();
            }
        }

        public ushort ConfigValueShort
        {
            get { return this.GetUInt16(6); }
            set 
            {
                this.SetUInt16(6, value);
                CalculateAndStoreChecksum();
            }
        }

        public int ConfigValueInt
        {
            get { return (int)this.GetInt(6); }
            set 
            {
                this.SetInt(6, (uint)value);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class ReadConfig : TestPortCommands
    {
        public ReadConfig(TestPortCommands servicePortCommand)
            : base((ScannerMessage)servicePortCommand)
        {
        }

        /// <summary>
        /// A 2-byte payload holding only the config item number; the ConfigItem setter computes the
        /// checksum.
        /// </summary>
        public ReadConfig(ushort configItem)
            : base((ushort)0x11, 2)
        {
            this.ConfigItem = configItem;
        }

        public ushort ConfigItem
        {
            get { return this.GetUInt16(4); }
            set
            {
                this.SetUInt16(4, value);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class CopyCurrentToUser : TestPortCommands
    {
        /// <summary>
        /// CopyCurrentToUser, CopyCurrentToFactory, ResetScanner, GetStatus and EnterBoatLoaderMode
        /// pass a zero payload length and differ only in the command code.
        /// </summary>
        public CopyCurrentToUser()
            : base((ushort)0x12, 0)
        {
        }
    }

    public class CopyCurrentToFactory : TestPortCommands
    {
        public CopyCurrentToFactory()
            : base((ushort)0x15, 0)
        {
        }
    }

    public class ResetScanner : TestPortCommands
    {
        public ResetScanner()
            : base((ushort)0x1A, 0)
        {
        }
    }

    public class GetStatus : TestPortCommands
    {
        public GetStatus()
            : base((ushort)0x20, 0)
        {
        }
    }

    public class EnterBoatLoaderMode : TestPortCommands
    {
        public EnterBoatLoaderMode()
            : base((ushort)0x47, 0)
        {
        }
    }

    public class ReadVersionShort : TestPortCommands
    {
        public ReadVersionShort()
            : base((ushort)0x1B, 0)
        {
        }
    }

    public class ReadVersion : TestPortCommands
    {
        /// <summary>
        /// 0x11B differs from ReadVersionShort's 0x1B only in the high byte; neither command sends
        /// a payload.
        /// </summary>
        public ReadVersion()
            : base((ushort)0x11B, 0)
        {
        }
    }

    public class ClearConfigurationArea : TestPortCommands
    {
        /// <summary>
        /// The one-byte payload at offset 4 is 0 by default; ClearCurrentAndUser passes 1 and
        /// ClearFactoryAndCurrent passes 2 through the other constructor.
        /// </summary>
        public ClearConfigurationArea() :
            base((ushort)0x18, 1)
        {
            this.ClearConfigArgument = 0;
        }
        public ClearConfigurationArea(byte argument) :
            base((ushort)0x18, 1)
        {
            this.ClearConfigArgument = argument;
        }

        public byte ClearConfigArgument
        {
            get { return this.GetByte(4); }
            set
            {
                this.SetByte(4, value);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class ClearCurrentAndUser : ClearConfigurationArea
    {
        public ClearCurrentAndUser()
            : base(1)
        {
        }
    }

    public class ClearFactoryAndCurrent : ClearConfigurationArea
    {
        public ClearFactoryAndCurrent()
            : base(2)
        {
        }
    }

    public class ReadMemory : TestPortCommands
    {
        /// <summary>
        /// Six payload bytes: a 4-byte address at offsets 4 to 7, ByteSize at 8 and Length at 9.
        /// ByteSize is always 1 here, and its setter does not recalculate the checksum. Length is
        /// therefore set last, so its checksum update also covers the ByteSize byte.
        /// </summary>
        public ReadMemory(uint address, byte length)
            : base((ushort)0x132, 6)
        {
            this.Address = address;
            this.ByteSize = 1;
            this.Length = length;
        }

        public uint Address
        {
            get
            {
                return this.GetInt(4);
            }
            set
            {
                this.SetInt(4, value);
                CalculateAndStoreChecksum();
            }
        }

        public byte ByteSize
        {
            get
            {
                return this.GetByte(8);
            }
            set
            {
                this.SetByte(8, value);
            }
        }

        public byte Length
        {
            get
            {
                return this.GetByte(9);
            }
            set
            {
                this.SetByte(9, value);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class WriteMemory : TestPortCommands
    {
        /// <summary>
        /// These constructors size the payload as 4 address bytes plus the data and write both.
        /// </summary>
        public WriteMemory(uint address, byte data)
            : base((ushort)0x138, 5)
        {
            this.Address = address;
            this.DataByte = data;
        }

        public WriteMemory(uint address, short data)
            : base((ushort)0x138, 6)
        {
            this.Address = address;
            this.DataShort = (ushort)data;
        }

        public WriteMemory(uint address, int data)
            : base((ushort)0x138, 8)
        {
            this.Address = address;
            this.DataInt = data;
        }

        public WriteMemory(uint address, byte[] data)
            : base((ushort)0x138, 4 + data.Length)
        {
            this.Address = address;
            this.DataArray = data;
        }

        public uint Address
        {
            get
            {
                return this.GetInt(4);
            }
            set
            {
                this.SetInt(4, value);
                CalculateAndStoreChecksum();
            }
        }

        public byte DataByte
        {
            get
            {
                return this.GetByte(8);
            }
            set
            {
                this.SetByte(8, value);
                CalculateAndStoreChecksum();
            }
        }

        public ushort DataShort
        {
            get
            {
                return this.GetUInt16(8);
            }
            set
            {
                this.SetUInt16(8, value);
                CalculateAndStoreChecksum();
            }
        }

        public int DataInt
        {
            get
            {
                return (int)this.GetInt(8);
            }
            set
            {
                this.SetInt(8, (uint)value);
                CalculateAndStoreChecksum();
            }
        }

        /// <summary>
        /// Starts at 8 + TestPortCommands.ExtraBytes, while DataByte, DataShort and DataInt use
        /// offset 8 directly, so the two agree only when ExtraBytes is zero. The getter stops
        /// before the checksum byte, and the setter throws if the array runs past the end.
        /// </summary>
        public byte[] DataArray
        {
            get
            {
                List<byte> data = new List<byte>();
                for (int i = 8 + TestPortCommands.ExtraBytes; i < this.DataBytes.Length - 1; ++i)
                {
                    data.Add(this.DataBytes[i]);
                }

                return data.ToArray();
            }

            set
            {
                value.CopyTo(this.DataBytes, 8 + TestPortCommands.ExtraBytes);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class GetHWID : TestPortCommands
    {
        public GetHWID()
            : base((ushort)0x240, 1)
        {
            // One payload byte at offset 4, initialised to 8 and writable through HWID.
            this.HWID = 8;
        }

        public byte HWID
        {
            get
            {
                return this.GetByte(4);
            }
            set
            {
                this.SetByte(4, value);
                CalculateAndStoreChecksum();
            }
        }
    }

    public class ReadInterfaceAndBlockInformation : TestPortCommands
    {
        public ReadInterfaceAndBlockInformation()
            : base((ushort)0x346, 0)
        {
        }
    }

    public class ReadValidIFTypesAndConfigBlocks : TestPortCommands
    {
        public ReadValidIFTypesAndConfigBlocks() :
            base((ushort)0x242, 0)
        {
        }
    }

    public class ReadFirstConfigBlock : TestPortCommands
    {
        /// <summary>
        /// ReadFirstConfigBlock, ReadSuccessiveConfigBlock and ReadInterfaceAndBlockInformation
        /// share the low byte 0x46 in their command codes and differ in the high byte: 0x1, 0x2 and
        /// 0x3.
        /// </summary>
        public ReadFirstConfigBlock() :
            base((ushort)0x146, 0)
        {
        }
    }

    public class ReadSuccessiveConfigBlock : TestPortCommands
    {
        public ReadSuccessiveConfigBlock() :
            base((ushort)0x246, 0)
        {
        }
    }

    public class WriteConfigurationBlock : TestPortCommands
    {
        /// <summary>
        /// The payload length equals the record length and the record is copied in at offset 4. The
        /// checksum is computed only afterwards so that it covers the copied bytes, and a null
        /// record fails while the base arguments are evaluated.
        /// </summary>
        public WriteConfigurationBlock(List<byte> record) :
            base((ushort)0x45, record.Count)
        {
            this.SetBytes(4, record.ToArray(), record.Count);
            CalculateAndStoreChecksum();
        }
    }

    public class ReadInterface : ReadConfig
    {
        public ReadInterface()
            : base(0x0001)
        {

        }
    }

    public class WriteInterface : WriteConfig
    {
        /// <summary>
        /// Sends config item 0x1 with a zeroed 2-byte value, then stores the interface in it
        /// through ConfigValueShort; ReadInterface requests the same item 0x0001.
        /// </summary>
        public WriteInterface(ushort newInterface) : base(0x1, new byte[2])
        {
            this.Interface = newInterface;
        }

        public ushort Interface
        {
            set
            {
                this.ConfigValueShort = value;
            }
            get
            {
                return this.ConfigValueShort;
            }
        }
    }

    #region S37 Download and Boatloader commands
    public class MosaicS37Record : TestPortCommands
    {
        /// <summary>
        /// One zero byte at offset 4 precedes the record copied from offset 5, hence record.Length
        /// + 1. The checksum is recomputed after both writes.
        /// </summary>
        public MosaicS37Record(byte[] record)
            : base((ushort)0x600, record.Length + 1)
        {
            this.SetByte(4, 0);
            this.SetBytes(5, record, record.Length);
            CalculateAndStoreChecksum();
        }
    }
    #endregion

    #region Mosaic Configuration Commands
    public class MosaicConfigTouch : TestPortCommands
    {
        /// <summary>
        /// Only two bytes, 0 and 8, while the other raw-sequence commands use at least three.
        /// </summary>
        public MosaicConfigTouch() :
            base(new byte[] { 0, 8 })
        {

        }
    }
    #endregion

    #region Mosaic/Bodhi/Sbug Board information
    public class ReadSerial : TestPortCommands
    {
        /// <summary>
        /// ReadSerial, ReadModel and ReadBoardSerial share the prefix 0x02, 0x40 and differ only in
        /// the third byte: 2, 4 and 6.
        /// </summary>
        public ReadSerial() :
            base(new byte[] { 0x02, 0x40, 0x02 })
        {

        }
    }

    public class ReadModel : TestPortCommands
    {
        public ReadModel() :
            base(new byte[] { 0x02, 0x40, 0x04 })
        {

        }
    }

    public class ReadBoardSerial : TestPortCommands
    {
        public ReadBoardSerial() :
            base(new byte[] { 0x02, 0x40, 0x06 })
        {
        }
    }


    #endregion

    public class GetEventLog : TestPortCommands
    {
        /// <summary>
        /// GetEventLog and GetEnhancedEventLog both carry 0x2C and the log number as second and
        /// third bytes; only the first byte differs, 0x00 here and 0x02 there.
        /// </summary>
        public GetEventLog(byte eventLog)
            : base(new byte[] { 0x00, 0x2C, eventLog })
        {

        }
    }

    public class GetEnhancedStatsLog : TestPortCommands
    {
        /// <summary>
        /// Without an argument the third byte is 0x00. The other constructor sends 0x01 followed by
        /// statLog high byte first, so 0x1234 becomes 0x12, 0x34.
        /// </summary>
        public GetEnhancedStatsLog()
            : base(new byte[] { 0x01, 0x31, 0x00 })
        {
        }

        public GetEnhancedStatsLog(ushort statLog)
            : base(new byte[] { 0x01, 0x31, 0x01, (byte)(statLog >> 8 & 0xFF), (byte)(statLog & 0xFF) })
        {
        }
    }

    public class GetEnhancedEventLog : TestPortCommands
    {
        public GetEnhancedEventLog(byte eventLog)
            : base(new byte[] { 0x02, 0x2C, eventLog })
        {
        }
    }

    public class GetStatistics : TestPortCommands
    {
        /// <summary>
        /// Shares 0x31 with GetEnhancedStatsLog but starts with 0x00 and carries a single statistic
        /// byte.
        /// </summary>
        public GetStatistics(byte stat)
            : base(new byte[] { 0x00, 0x31, stat })
        {
        }
    }

    public class SetSoftwareFeatureSet : TestPortCommands
    {
        /// <summary>
        /// Set, Read and Clear feature set share 0x02, 0x70 and use third bytes 0x00, 0x01 and
        /// 0x02. Set and Clear append the mask high byte first, so 0x0102 gives 0x01, 0x02.
        /// </summary>
        public SetSoftwareFeatureSet(ushort featureSetMask)
            : base(new byte[] { 0x02, 0x70, 0x00, (byte)(featureSetMask >> 8 & 0xFF), (byte)(featureSetMask & 0xFF) })
        {
        }
    }

    public class ReadSoftwareFeatureSet : TestPortCommands
    {
        public ReadSoftwareFeatureSet()
            : base(new byte[] { 0x02, 0x70, 0x01 })
        {
        }
    }

    public class ClearFeatureSet : TestPortCommands
    {
        public ClearFeatureSet(ushort featureSetMask)
            : base(new byte[] { 0x02, 0x70, 0x02, (byte)(featureSetMask >> 8 & 0xFF), (byte)(featureSetMask & 0xFF) })
        {
        }
    }

    public class GetScannerAndScaleModeAndState : TestPortCommands
    {
        public GetScannerAndScaleModeAndState()
            : base(new byte[] { 0x00, 0x38, 0x00 })
        {
        }
    }
}
