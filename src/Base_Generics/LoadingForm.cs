using System.Windows.Forms;
namespace Scanalyzer.Base_Generics
{
    public class LoadingForm : Form
    {
        public static LoadingForm GetLoadingForm { get { return null; } }
        public void SetInformationText(string text) { }
        public void SetErrorMessage(string text) { }
        public void SetTotalItemCount(int count) { }
        public void IncrementOne() { }
    }
}
