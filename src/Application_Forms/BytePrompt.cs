using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class BytePrompt : Form
    {
public BytePrompt(int numberOfBytes) { } public string HexStringBytes { get { return ""; } }
    }
}
