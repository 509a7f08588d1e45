namespace Scanalyzer.TestPortCommandsNameSpace
{
    /// <summary>
    /// Reply to ReadVersion. Data: type (2), software version (2 ASCII), application code (10),
    /// Comet ROM (10), CPLD revision (2), MCF version (10), scale hardware (2), scale selected (1,
    /// 0xFF = none), compile time string address (4), flags (1, bit 0 = extended mode).
    /// </summary>
    public class ReadVersionResponse : ServicePortResponse
    {
        public ReadVersionResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public ushort ScannerType
        {
            get { return GetUInt16(2); }
            set { SetUInt16(2, value); }
        }

        public ushort SoftwareVersionNumber { get { return GetUInt16(4); } }
        public string ApplicationCode { get { return GetString(6, 10); } }
        public string CometROMNumber { get { return GetString(16, 10); } }
        public ushort CPLDRevisionNumber { get { return GetUInt16(26); } }
        public string R99VersionForMCF { get { return GetString(28, 10).Trim(); } }
        public ushort ScaleInterfaceHardware { get { return GetUInt16(38); } }
        public byte ScaleInterfaceSelected { get { return GetByte(40); } }
        public uint CompileTimeStringAddress { get { return GetInt(41); } }

        public bool DoesScannerSupportExtendedMode()
        {
            return (GetByte(45) & 0x01) != 0;
        }
    }

    /// <summary>
    /// Reply to GetEnhancedEventLog: a continue flag (0 = no more records) and the record text.
    /// </summary>
    public class GetEnhancedEventLogResponse : ServicePortResponse
    {
        public GetEnhancedEventLogResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public bool Continue { get { return Size > 1 && GetByte(2) != 0; } }
        public string EventMessage { get { return GetString(3, Size - 2); } }
    }

    /// <summary>
    /// Reply to GetEnhancedStatsLog: a continue flag, then for the first request the record count
    /// and the description, for an indexed request the record text.
    /// </summary>
    public class GetEnhancedStatsLogResponse : ServicePortResponse
    {
        public GetEnhancedStatsLogResponse(ByteMessage byteMessage)
            : base(byteMessage)
        {
        }

        public bool Continue { get { return Size > 1 && GetByte(2) != 0; } }
        public uint CountOfEvents { get { return GetInt(3); } }
        public string EventDescriptionMessage { get { return GetString(7, Size - 6); } }
        public string EventMessage { get { return GetString(3, Size - 2); } }
    }
}
