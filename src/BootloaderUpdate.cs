using System;
using System.Collections.Generic;
using System.IO;
using Scanalyzer.Base_Generics;
using Scanalyzer.BootCommandsNameSpace;

namespace Scanalyzer
{
    /// <summary>
    /// Firmware update of the models that have a boot loader: the scanner enters its boot loader
    /// (unless it is held there already for recovery) and reports its flash blocks; its program
    /// blocks are erased and then programmed with the binary image, 256 bytes a record, each
    /// record acknowledged; last it is reset and reconnected.
    /// </summary>
    public class BootloaderUpdate
    {
        private Logger Log = new Logger("BootloaderUpdate");
        private bool BootloaderRecovery;
        private string FirmwareFile;

        public BootloaderUpdate(bool bootloaderRecovery)
        {
            BootloaderRecovery = bootloaderRecovery;
        }

        /// <summary>
        /// Takes the binary image to program. False when the file cannot be read or holds
        /// nothing but 0xFF, the erased value: programming it would only leave the scanner erased.
        /// </summary>
        public bool LoadFile(string filename)
        {
            try
            {
                if (Array.TrueForAll(File.ReadAllBytes(filename), b => b == 0xFF))
                {
                    Log.Error("{0} holds no firmware.", filename);
                    return false;
                }
            }
            catch (IOException ex)
            {
                Log.Error(ex);
                return false;
            }
            FirmwareFile = filename;
            return true;
        }

        /// <summary>
        /// Programs the image from LoadFile into the scanner; the outcome is left in
        /// PortHandler.firmwareUpdateSuccessStatus.
        /// </summary>
        public void Update(ScannerAbstraction scanner)
        {
            LoadingForm.GetLoadingForm.SetInformationText("Entering the boot loader...");
            InterfaceParameters ip = scanner.EnterBootloaderMode(BootloaderRecovery);
            if (ip == null)
            {
                Log.Error("The scanner did not enter its boot loader; nothing was programmed.");
                return;
            }
            Log.Log("Boot loader of device {0}, firmware {1}, {2} blocks.", ip.DeviceIdentifier, ip.FirmwareIdentifier, ip.NumberOfBlocksInDevice);
            LoadingForm.GetLoadingForm.SetInformationText("Erasing the program blocks...");
            ((BasicFRSScanner)scanner).EraseBlocks(ip);
            List<ByteMessage> records = FileLoader.GetFirmwareFile(ip, FirmwareFile);
            List<ByteMessage> acks = new List<ByteMessage>();
            foreach (ByteMessage r in records)
            {
                acks.Add(new ByteMessage(new byte[] { 0x06 }));
            }
            LoadingForm.GetLoadingForm.SetInformationText(string.Format("Programming {0} records of {1}...", records.Count, Path.GetFileName(FirmwareFile)));
            // The scanner is still in its boot loader, so it is reset with the boot loader's
            // ResetSystem.
            scanner.DownloadSyncCmdResponse(records, acks, true, false);
        }
    }
}
