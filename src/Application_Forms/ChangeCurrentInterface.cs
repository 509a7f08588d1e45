using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class ChangeCurrentInterface : Form
    {
public InterfaceDescriptor ChangeToInterface { get { return null; } } public void DisableNoSelection() { }
    }
}
