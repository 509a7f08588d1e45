using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class LogViewerWindow : Form
    {
public bool getLogViewerLogWindow_State() { return false; } public void setLogViewerLogWindow_State(bool state) { }
    }
}
