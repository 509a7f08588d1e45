using System.IO;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;

namespace Scanalyzer
{
    /// <summary>
    /// File ▸ Update Scanner and File ▸ Recover Bootloader Scanner: asks for the firmware file,
    /// refuses one that is missing or malformed before anything is sent, warns first when the
    /// FirmwareUpdateWarning setting is on, then runs the updater StaticFactory chose for the
    /// model (bootloader_updater or s37_updater) on the main window's scanner while the loading
    /// window shows, and tells the user how it went.
    /// </summary>
    public class FirmwareDownloader
    {
        private const MessageBoxOptions TopMost = (MessageBoxOptions)DefinedValues.MB_TOPMOST;
        private Logger Log = new Logger("FirmwareDownloader");
        public UpdateAttachedScanner s37_updater;
        public BootloaderUpdate bootloader_updater;

        /// <summary>
        /// True when a download was run (its outcome is in PortHandler.firmwareUpdateSuccessStatus);
        /// false when the user cancelled or the file was refused, the scanner then untouched.
        /// </summary>
        public bool DoFirmwareUpdateDialog(bool bootloaderRecovery)
        {
            string file;
            using (OpenFileDialog ofd = new OpenFileDialog())
            using (DataSaver folderSaver = new DataSaver("FolderSaver"))
            {
                ofd.InitialDirectory = folderSaver.GetString("FIRMWARE", Directory.GetCurrentDirectory());
                ofd.Filter = (bootloader_updater != null ? "Firmware (*.bin)|*.bin" : "Firmware (*.s37)|*.s37") + "|All Files (*.*)|*.*";
                // A missing file is refused below, with the other bad files.
                ofd.CheckFileExists = false;
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                file = ofd.FileName;
                folderSaver.SetString("FIRMWARE", Path.GetDirectoryName(file));
            }
            Log.Log("{0} with {1}", bootloaderRecovery ? "Boot loader recovery" : "Firmware update", file);

            if (!(bootloader_updater != null ? bootloader_updater.LoadFile(file) : s37_updater.LoadFile(file)))
            {
                MessageBox.Show("The firmware file " + file + " is missing or is not a valid firmware file. The scanner was not changed.", "Invalid Firmware File",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, TopMost);
                return false;
            }

            bool warn, verbose;
            using (DataSaver ds = new DataSaver())
            {
                warn = ds.SetOrGetBool("FirmwareUpdateWarning", false);
                verbose = ds.SetOrGetBool("VerboseFirmwareInstall", false);
            }
            if (warn && MessageBox.Show("The scanner will be unusable until the update has finished. Do not disconnect it or switch it off meanwhile. Update now?",
                    "Firmware Update Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, TopMost) != DialogResult.OK)
            {
                return false;
            }

            ScannerAbstraction scanner = MasterMDI.GetMasterMDI.Scanner;
            PortHandler.firmwareUpdateSuccessStatus = false;
            new BackgroundLoading(() =>
            {
                if (bootloader_updater != null)
                {
                    bootloader_updater.Update(scanner);
                }
                else
                {
                    s37_updater.Update(scanner);
                }
            }).Start();

            string result = PortHandler.firmwareUpdateSuccessStatus ? "The scanner's firmware was updated." : "The firmware update failed. See the log for details.";
            if (verbose)
            {
                result += string.Format("\n{0} records sent, {1} answered: {2} ACK, {3} BEL, {4} NAK, {5} CAN.", PortHandler.getSettotalS37RecordsToSend,
                    PortHandler.getSetTotalReceivedResponsesCount, PortHandler.getSetAckCount, PortHandler.getSetBelCount, PortHandler.getSetNakCount, PortHandler.getSetCanCount);
            }
            Log.Log(result);
            MessageBox.Show(result, "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMost);
            return true;
        }
    }
}
