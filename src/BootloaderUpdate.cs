namespace Scanalyzer
{
    public class BootloaderUpdate
    {
        public BootloaderUpdate(bool bootloaderRecovery) { }
    }
}
