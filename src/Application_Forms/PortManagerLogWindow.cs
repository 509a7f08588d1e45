using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class PortManagerLogWindow : Form
    {
public bool getPortManagerLogWindow_State() { return false; }
    }
}
