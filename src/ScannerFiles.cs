using System.Drawing;

namespace Scanalyzer
{
    /// <summary>
    /// Any of these properties may be unset; the constructor assigns nothing.
    /// </summary>
    public class ScannerFiles
    {
        //This is a holder class for the different files we might have to manage in the updates
        public ConfigurationItemManager ScannerConfiguration { get; set; }
        public INIClass EVTFile { get; set; }
        public System.Drawing.Image Picture { get; set; }
        public SelectScannerConfig ScannerSelect { get; set; }
        public RevokedSecurityKeysReader RevokedKeys { get; set; }
        public ScannerFiles()
        {
        }
    }
}
