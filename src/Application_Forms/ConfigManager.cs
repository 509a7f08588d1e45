using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class ConfigManager : Form
    {
public bool getCMWindow_State() { return false; } public bool activateDeactivatePushActiveToScannerButton { set { } } public void activateDeactivatePushActiveToScanner(bool active) { }
    }
}
