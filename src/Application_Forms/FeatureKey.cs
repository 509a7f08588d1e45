using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class FeatureKey : Form
    {
public FeatureKey() { } public FeatureKey(string scannerType) { } public bool FeatureKeyWindowState { set { } } public void closeFeatureKeyWindow() { }
    }
}
