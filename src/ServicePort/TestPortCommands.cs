using System;

namespace Scanalyzer.TestPortCommandsNameSpace
{
    /// <summary>
    /// Base of every service (test) port command. A short frame is 01 L OP OP payload CS, where L
    /// counts the bytes after it; an extended frame is 81 00 00 L16 OP OP payload CS. The frame is
    /// built in the format in force when the command is made. Subclasses address fields with
    /// short-format offsets; the accessors below move them by ExtraBytes.
    /// </summary>
    public class TestPortCommands : ScannerMessage
    {
        // Action codes sent in the config item position of a WriteConfig (.tex files and the
        // scanner). The restore codes sum to 0x7A, which the writer's fixed "4640" line needs.
        public const string strTPCmdChangeInterfaceWithoutRestore = "7DFD";
        public const string strTPCmdRestoreInterfaceFromMaster = "7FFB";
        public const string strTPCmdRestoreInterfaceFromFactory = "7EFC";
        public const string strTPCmdCommitInterfaceToFactory = "7FF2";
        public const string strTPCmdCommitInterfaceToUser = "7FF1";
        public const string strTPCmdCommitInterfaceToBothUserAndFactory = "7FF3";

        public static bool InExtendedFormatMode { get; set; }

        public static int ExtraBytes
        {
            get { return InExtendedFormatMode ? 3 : 0; }
        }

        /// <summary>
        /// Wraps a message that is already framed.
        /// </summary>
        public TestPortCommands(ByteMessage message)
            : base(message)
        {
        }

        /// <summary>
        /// Frames the opcode (first two bytes) and the payload that follows it.
        /// </summary>
        public TestPortCommands(byte[] opcodeAndPayload)
            : this((ushort)((opcodeAndPayload[0] << 8) | opcodeAndPayload[1]), opcodeAndPayload.Length - 2)
        {
            Array.Copy(opcodeAndPayload, 2, DataBytes, 4 + ExtraBytes, opcodeAndPayload.Length - 2);
            CalculateAndStoreChecksum();
        }

        public TestPortCommands(ushort command, int payloadLength)
            : base(5 + ExtraBytes + payloadLength)
        {
            int length = payloadLength + 3;
            if (InExtendedFormatMode)
            {
                DataBytes[0] = 0x81;
                DataBytes[3] = (byte)(length >> 8);
                DataBytes[4] = (byte)length;
            }
            else
            {
                DataBytes[0] = 0x01;
                DataBytes[1] = (byte)length;
            }
            SetUInt16(2, command);
            CalculateAndStoreChecksum();
        }

        public uint Command
        {
            get { return GetUInt16(2); }
        }

        public byte[] GetDataBytesAtIndex(int index, int length)
        {
            return GetBytes(index, length);
        }

        protected override byte GetByte(int offset) { return base.GetByte(offset + ExtraBytes); }
        protected override void SetByte(int offset, byte value) { base.SetByte(offset + ExtraBytes, value); }
        protected override ushort GetUInt16(int offset) { return base.GetUInt16(offset + ExtraBytes); }
        protected override void SetUInt16(int offset, ushort value) { base.SetUInt16(offset + ExtraBytes, value); }
        protected override uint GetInt(int offset) { return base.GetInt(offset + ExtraBytes); }
        protected override void SetInt(int offset, uint value) { base.SetInt(offset + ExtraBytes, value); }
        protected override byte[] GetBytes(int offset, int length) { return base.GetBytes(offset + ExtraBytes, length); }
        protected override void SetBytes(int offset, byte[] value, int length) { base.SetBytes(offset + ExtraBytes, value, length); }
    }
}
