using System;
namespace Scanalyzer
{
    public class PortHandler : IDisposable
    {
        public PortHandler(RS232Port port) { }
        public void Dispose() { }
        public bool WriteRead(ByteMessage send, ByteMessage receive, int timeout) { return false; }
        public bool FirmWareUpdateWriteReadSynchronous(ByteMessage send, ByteMessage expect, int index, int count) { return false; }
        public void ActivateSpecialPortFunctions() { }
        public static bool firmwareUpdateSuccessStatus { get; set; }
        public static bool ActiveFirmwareUpdate { get; set; }
        public static bool firmWareUpdateButtonClicked { get; private set; }
        public static bool fwu_CheckForNegativeResponses { get; set; }
        public static int getSettotalS37RecordsToSend { get; set; }
        public static int getSetTotalReceivedResponsesCount { get; private set; }
        public static int getSetAckCount { get; private set; }
        public static int getSetBelCount { get; private set; }
        public static int getSetNakCount { get; private set; }
        public static int getSetCanCount { get; private set; }
    }
}
