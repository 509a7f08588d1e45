/*
 * Runs the script editor end to end: writes a script, opens it through the Open button and file
 * dialog, edits and saves it, then reopens the saved copy in a new editor and checks the text and
 * size label. The helpers find controls by type and order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Xunit;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The ULE script editor, used as a new user would through its buttons and the file dialogs.
    /// </summary>
    public class ULEScriptEditorTests
    {
        [Fact]
        public void OpenCleansEditSaveAndReopenShowsTheEdit()
        {
            string file = Path.Combine(Path.GetTempPath(), "ule_editor_test.txt");
            string saved = Path.Combine(Path.GetTempPath(), "ule_editor_saved.txt");
            // Deleting first means the saved file can only come from this run's Save.
            File.Delete(saved);
            // The \x07 byte is expected to be dropped on open, leaving "LED ON\r\n": six letters
            // plus CR and LF make the 8 bytes checked below.
            File.WriteAllText(file, "LED ON\x07\r\n");
            using (ULEScriptEditor editor = new ULEScriptEditor())
            {
                editor.Show();
                Press(editor, "Open...", "Open", file);
                Assert.Equal("LED ON\r\n", Script(editor).Text);
                Assert.Equal("Version: ULEVersion1   Size: 8 bytes", SizeText(editor));

                Script(editor).Text = "LED ON\r\nBEEP\r\n";
                Press(editor, "Save...", "Save", saved);
                Assert.Equal("Version: ULEVersion1   Size: 16 bytes", SizeText(editor));
            }
            using (ULEScriptEditor editor = new ULEScriptEditor())
            {
                editor.Show();
                Press(editor, "Open...", "Open", saved);
                // The reopened text gains two trailing "\n", yet the label still reports 16 bytes,
                // the size of "LED ON\r\nBEEP\r\n" (6+2+4+2).
                Assert.Equal("LED ON\r\nBEEP\r\n\n\n", Script(editor).Text);
                Assert.Equal("Version: ULEVersion1   Size: 16 bytes", SizeText(editor));
            }
            File.Delete(file);
            File.Delete(saved);
        }

        /// <summary>
        /// Presses the editor's button, types file into the file dialog's name box and presses
        /// dialogButton there.
        /// </summary>
        private static void Press(Form editor, string button, string dialogButton, string file)
        {
            TestSupport.Answering(f =>
            {
                // The file-name box is taken to be the first editable drop-down combo box in the
                // dialog.
                TestSupport.AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                return dialogButton;
            }, () => TestSupport.AllControls(editor).OfType<Button>().First(b => b.Text == button).PerformClick());
        }

        private static TextBox Script(Form editor)
        {
            // Relies on the script box being the first TextBox in control order.
            return TestSupport.AllControls(editor).OfType<TextBox>().First();
        }

        private static string SizeText(Form editor)
        {
            // Relies on the size label being the first Label in control order.
            return TestSupport.AllControls(editor).OfType<Label>().First().Text;
        }
    }
}
