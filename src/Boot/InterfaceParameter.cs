/*
 * Decodes the reply to a read of the interface parameters. Single identity and mode bytes sit at
 * offsets 3 to 8, an 8-character firmware string at 9 and a 16-bit maximum message size at 17. A
 * table whose size depends on NumberOfBlocksInDevice follows at offset 19, so the three table
 * properties all read that count first.
 */
using System;
using System.Collections.Generic;

namespace Scanalyzer.Boot
{
    public class InterfaceParameter : BootResponse
    {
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

        public string FirmwareIdentifier
        {
            get { return GetString(9, 8); }
        }

        public UInt16 MaxMessageSize
        {
            get { return GetUInt16(17); }
        }

        /// <summary>
        /// Reads one 32-bit start address per block, 4 bytes apart from offset 19; with 3 blocks
        /// these are at offsets 19, 23 and 27.
        /// </summary>
        public List<int> StartAddresses
        {
            get
            {
                List<int> list = new List<int>();

                for (byte i = 0; i < NumberOfBlocksInDevice; i++)
                {
                    list.Add((int)GetInt(i * 4 + 19));
                }
                return list;
            }
        }

        /// <summary>
        /// The end address follows the last start address; with 3 blocks it is at 19 + 3 * 4 = 31.
        /// </summary>
        public int EndAddress
        {
            get
            {
                byte end = (byte)(19 + NumberOfBlocksInDevice * 4);
                return (int)GetInt(end);
            }
        }

        /// <summary>
        /// One type byte per block, placed after the start and end addresses; with 3 blocks they
        /// are at offsets 35, 36 and 37.
        /// </summary>
        public List<byte> BlockType
        {
            get
            {
                List<byte> list = new List<byte>();
                byte from = (byte)(19 + (NumberOfBlocksInDevice + 1) * 4);
                for (byte i = 0; i < NumberOfBlocksInDevice; i++)
                {
                    list.Add(GetByte(i + from));
                }
                return list;
            }
        }

        public InterfaceParameter(BootResponse message) : base(message)
        {}
    }
}
