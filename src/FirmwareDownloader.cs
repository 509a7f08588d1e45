namespace Scanalyzer
{
    public class FirmwareDownloader
    {
        public UpdateAttachedScanner s37_updater;
        public BootloaderUpdate bootloader_updater;
        public bool DoFirmwareUpdateDialog(bool bootloaderRecovery) { return false; }
    }
}
