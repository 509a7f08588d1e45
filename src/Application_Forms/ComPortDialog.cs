using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class ComPortDialog : Form
    {
public ComPortDialog() { } public ComPortDialog(string settingsKey) { } public static List<string> ValidComPorts { get { return new List<string>(); } } public string ComNumber { get; set; } public RS232Port ComPort { get { return null; } } public int Baud { get; set; } public int Parity { get; set; } public int StopBits { get; set; } public int DataBits { get; set; }
    }
}
