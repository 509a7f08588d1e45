namespace Scanalyzer.TestPortCommandsNameSpace
{
    /// <summary>
    /// Base of the service port replies. A short reply is 02 L data CS and an extended one is
    /// 82 00 00 L16 data CS; L (Size) counts the data and the checksum. Subclasses address fields
    /// with short-format offsets; the accessors move them by 3 for an extended reply.
    /// </summary>
    public class ServicePortResponse : ScannerMessage
    {
        public ServicePortResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        private int ExtraBytes
        {
            get { return (DataBytes != null && DataBytes.Length > 0 && DataBytes[0] == 0x82) ? 3 : 0; }
        }

        /// <summary>
        /// The length field, or 0 for a reply too short to carry one (ACK, NAK, BEL...).
        /// </summary>
        public int Size
        {
            get
            {
                if (DataBytes == null || DataBytes.Length < 3 + ExtraBytes)
                {
                    return 0;
                }
                return ExtraBytes == 0 ? DataBytes[1] : base.GetUInt16(3);
            }
        }

        public bool IsDataMessage
        {
            get
            {
                if (DataBytes == null || DataBytes.Length < 3 || IsACK || (DataBytes[0] & 0x7F) != 0x02)
                {
                    return false;
                }
                byte sum = 0;
                foreach (byte b in DataBytes)
                {
                    sum += b;
                }
                return sum == 0;
            }
        }

        protected override byte GetByte(int offset) { return base.GetByte(offset + ExtraBytes); }
        protected override ushort GetUInt16(int offset) { return base.GetUInt16(offset + ExtraBytes); }
        protected override void SetUInt16(int offset, ushort value) { base.SetUInt16(offset + ExtraBytes, value); }
        protected override uint GetInt(int offset) { return base.GetInt(offset + ExtraBytes); }
        protected override ulong GetUInt64(int offset) { return base.GetUInt64(offset + ExtraBytes); }
        protected override byte[] GetBytes(int offset, int length) { return base.GetBytes(offset + ExtraBytes, length); }
        protected override string GetString(int offset, int length) { return base.GetString(offset + ExtraBytes, length); }
    }
}
