using System.Collections.Generic;
using System.IO;
using System.Text;
using Scanalyzer.Base_Generics;
using Scanalyzer.TestPortCommandsNameSpace;

namespace Scanalyzer
{
    /// <summary>
    /// Firmware update of the models without a boot loader: every S-record line of the .s37
    /// file goes, as its text, to the running scanner through the service port in a
    /// MosaicS37Record command, and each must be acknowledged. The scanner takes the new firmware
    /// into use by itself, so there is no reset afterwards.
    /// </summary>
    public class UpdateAttachedScanner
    {
        private Logger Log = new Logger("UpdateAttachedScanner");
        private List<string> Records;

        /// <summary>
        /// A model without a boot loader has no boot loader to recover; the records go the same
        /// way in either case.
        /// </summary>
        public UpdateAttachedScanner(bool bootloaderRecovery)
        {
            if (bootloaderRecovery)
            {
                Log.Log("No boot loader to recover: the records go as for an update.");
            }
        }

        /// <summary>
        /// Takes the S-records of the file. False when it cannot be read, has no records, or a
        /// line is not an S-record whose byte count and checksum (ones' complement of the sum of
        /// the count, address and data bytes) are right.
        /// </summary>
        public bool LoadFile(string filename)
        {
            List<string> records = new List<string>();
            try
            {
                foreach (string text in File.ReadAllLines(filename))
                {
                    string line = text.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    byte[] bytes;
                    if (line.Length < 4 || line[0] != 'S' || !SupportFunctions.TryHexStringToByteArray(line.Substring(2), out bytes)
                        || bytes.Length != bytes[0] + 1 || ByteSum(bytes) != 0xFF)
                    {
                        Log.Error("Not an S-record in {0}: {1}", filename, line);
                        return false;
                    }
                    records.Add(line);
                }
            }
            catch (IOException ex)
            {
                Log.Error(ex);
                return false;
            }
            Records = records;
            return records.Count > 0;
        }

        private static byte ByteSum(byte[] bytes)
        {
            byte sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }
            return sum;
        }

        /// <summary>
        /// Sends the records from LoadFile; the outcome is left in
        /// PortHandler.firmwareUpdateSuccessStatus.
        /// </summary>
        public void Update(ScannerAbstraction scanner)
        {
            List<ByteMessage> commands = new List<ByteMessage>();
            List<ByteMessage> acks = new List<ByteMessage>();
            foreach (string r in Records)
            {
                commands.Add(new MosaicS37Record(Encoding.ASCII.GetBytes(r)));
                acks.Add(new ByteMessage(new byte[] { 0x06 }));
            }
            LoadingForm.GetLoadingForm.SetInformationText(string.Format("Sending {0} S-records...", commands.Count));
            scanner.DownloadSyncCmdResponse(commands, acks, false, false);
        }
    }
}
