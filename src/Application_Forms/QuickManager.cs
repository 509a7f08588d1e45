using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class QuickManager : Form
    {
public void UpdateConnectionStatus() { } public void LockTheQuickManagerButtonPanel() { } public void UnLockTheQuickManagerButtonPanel() { } public void ChangeConnectDisconnectButtonEnabledState(bool enabled) { }
    }
}
