namespace Scanalyzer
{
    public class UpdateAttachedScanner
    {
        public UpdateAttachedScanner(bool bootloaderRecovery) { }
    }
}
