using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class ButtonEditor : Form
    {
public static List<CustomButton> GetButtons() { return new List<CustomButton>(); }
    }
    public class CustomButton
    {
        public string ButtonName; public string Command; public int PromptForBytes;
    }
}
