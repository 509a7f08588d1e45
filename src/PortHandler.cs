using System;
using System.IO;
using Scanalyzer.BootCommandsNameSpace;

namespace Scanalyzer
{
    /// <summary>
    /// Sends framed messages on an RS232Port and waits for one whole reply. A reply ends by its
    /// own length: a single control byte (ACK, NAK, BEL, CAN, SYN, ENQ), a short service port frame
    /// (02 L ...: 2 + L bytes), an extended one (82 A16 L16 ...: 5 + L16 bytes) or a boot-loader
    /// frame (02 SIZE16 ...: 3 + SIZE16 bytes, when a boot command was sent). Every message in
    /// either direction goes to the Port Comms Viewer buffer. The firmware download counters are
    /// kept here too.
    /// </summary>
    public class PortHandler : IDisposable
    {
        private Logger Log = new Logger("PortHandler");
        private RS232Port _Port;

        // A reply whose first byte is none of the above ends after this much silence.
        private const int InterByteGap = 50;

        public PortHandler(RS232Port port)
        {
            _Port = port;
        }

        public void Dispose()
        {
            if (_Port != null)
            {
                _Port.Dispose();
                _Port = null;
            }
        }

        /// <summary>
        /// Writes send as it is and waits up to timeout ms for the reply, which then replaces
        /// receive.DataBytes (header and checksum included). On a timeout returns false and leaves
        /// receive as it was.
        /// </summary>
        public bool WriteRead(ByteMessage send, ByteMessage receive, int timeout)
        {
            if (_Port == null)
            {
                Log.Error("WriteRead called without a port.");
                return false;
            }
            lock (this)
            {
                try
                {
                    _Port.DoSpecialOperations();
                    AddPortMessage("TX", send.DataBytes);
                    _Port.Write(send.DataBytes);
                    return Read(send, receive, timeout);
                }
                catch (Exception ex)
                {
                    if (!(ex is IOException || ex is InvalidOperationException))
                    {
                        throw;
                    }
                    // The port has gone, e.g. the cable or adapter was pulled.
                    Log.Error("Port failed during {0}", send.ToSpacedString());
                    Log.Error(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Collects the reply to send, byte runs as they arrive, until it is whole.
        /// </summary>
        private bool Read(ByteMessage send, ByteMessage receive, int timeout)
        {
            byte[] buffer = new byte[0x10000];
            int count = 0;
            int expected = 0;
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (expected <= 0 || count < expected)
            {
                int wait = (int)(end - DateTime.Now).TotalMilliseconds;
                if (count > 0 && expected < 0)
                {
                    wait = Math.Min(wait, InterByteGap);
                }
                int read = wait > 0 ? _Port.Read(buffer, count, wait) : 0;
                if (read == 0)
                {
                    if (count > 0 && expected < 0)
                    {
                        break;
                    }
                    Log.Error("No complete reply within {0} ms to {1}; received {2} bytes.", timeout, send.ToSpacedString(), count);
                    if (count > 0)
                    {
                        AddPortMessage("RX (incomplete)", CopyOf(buffer, count));
                    }
                    return false;
                }
                count += read;
                expected = ReplyLength(buffer, count, send is BootCommands);
            }
            receive.DataBytes = CopyOf(buffer, expected > 0 ? expected : count);
            AddPortMessage("RX", receive.DataBytes);
            return true;
        }

        /// <summary>
        /// The whole length of the reply that starts in buffer: 0 while more bytes are needed to
        /// tell, -1 when the first byte is not a known header.
        /// </summary>
        private static int ReplyLength(byte[] buffer, int count, bool boot)
        {
            switch (buffer[0])
            {
                case 0x05: case 0x06: case 0x07: case 0x15: case 0x16: case 0x18:
                    return 1;
                case 0x02:
                    if (boot)
                    {
                        return count < 3 ? 0 : 3 + ((buffer[1] << 8) | buffer[2]);
                    }
                    return count < 2 ? 0 : 2 + buffer[1];
                case 0x82:
                    return count < 5 ? 0 : 5 + ((buffer[3] << 8) | buffer[4]);
                default:
                    return -1;
            }
        }

        private static byte[] CopyOf(byte[] buffer, int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(buffer, bytes, count);
            return bytes;
        }

        private static void AddPortMessage(string direction, byte[] bytes)
        {
            MasterMDI master = MasterMDI.GetMasterMDI;
            if (master != null)
            {
                master.GetAutoBuffer().Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + direction + ": " + new ByteMessage(bytes).ToSpacedString().Trim());
            }
        }

        /// <summary>
        /// Sends one firmware record and counts the reply; true when it equals expect. With
        /// fwu_CheckForNegativeResponses a NAK or CAN also fails the record.
        /// </summary>
        public bool FirmWareUpdateWriteReadSynchronous(ByteMessage send, ByteMessage expect, int index, int count)
        {
            ByteMessage reply = new ByteMessage();
            if (!WriteRead(send, reply, MasterMDI.FirmwareUpdateTimeout))
            {
                Log.Error("No reply to firmware record {0} of {1}.", index + 1, count);
                return false;
            }
            getSetTotalReceivedResponsesCount++;
            if (reply.IsACK) getSetAckCount++;
            if (reply.IsBEL) getSetBelCount++;
            if (reply.IsNAK) getSetNakCount++;
            if (reply.IsCAN) getSetCanCount++;
            if (fwu_CheckForNegativeResponses && (reply.IsNAK || reply.IsCAN))
            {
                Log.Error("Firmware record {0} of {1} refused: {2}", index + 1, count, reply.ToSpacedString());
                return false;
            }
            return reply.CompareTo(expect) == 0;
        }

        /// <summary>
        /// Applies the baud rate last given to the port's PassBaud.
        /// </summary>
        public void ActivateSpecialPortFunctions()
        {
            if (_Port != null)
            {
                _Port.ApplyBaud();
            }
        }

        public static bool firmwareUpdateSuccessStatus { get; set; }
        public static bool ActiveFirmwareUpdate { get; set; }
        public static bool firmWareUpdateButtonClicked { get; private set; }
        public static bool fwu_CheckForNegativeResponses { get; set; }

        /// <summary>
        /// Setting the number of records of a download starts it: the counters start again from 0.
        /// </summary>
        public static int getSettotalS37RecordsToSend
        {
            get { return totalS37RecordsToSend; }
            set
            {
                totalS37RecordsToSend = value;
                firmWareUpdateButtonClicked = true;
                getSetTotalReceivedResponsesCount = 0;
                getSetAckCount = 0;
                getSetBelCount = 0;
                getSetNakCount = 0;
                getSetCanCount = 0;
            }
        }
        private static int totalS37RecordsToSend;

        public static int getSetTotalReceivedResponsesCount { get; private set; }
        public static int getSetAckCount { get; private set; }
        public static int getSetBelCount { get; private set; }
        public static int getSetNakCount { get; private set; }
        public static int getSetCanCount { get; private set; }
    }
}
