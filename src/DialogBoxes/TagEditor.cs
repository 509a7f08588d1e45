using System.Windows.Forms;
namespace Scanalyzer.DialogBoxes
{
    public class TagEditor : UserControl
    {
        public Button TagCancelButton = new Button();
    }
}
