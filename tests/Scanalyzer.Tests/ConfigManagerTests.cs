/*
 * Runs the Configuration Manager off-line from a reset settings store: the main window opens, the
 * Quick Manager's button is pressed, and OffLine answers the dialogs that follow, choosing the
 * 8300 and RS232_STD. The tests then edit tags through the tag tree and the tag editor, save and
 * reload a .tex file, and check the main window's state once the manager is closed. Shown reads
 * the tree, Edit selects a tag and answers its editor, and FileDialog fills the path of an open or
 * save dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Xunit;
using static Scanalyzer.Tests.TestSupport;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The Configuration Manager job, off-line, driven from the main window.
    /// </summary>
    public class ConfigManagerTests
    {
        private static List<string> Shown(ConfigManager cm)
        {
            // Nodes walks the whole tree, so nested nodes are listed too; tags read "NAME :
            // value", the form Edit looks for.
            return Nodes(Find<TreeView>(cm, "TagTree").Nodes).Select(n => n.Text).ToList();
        }

        /// <summary>
        /// Yes to off-line mode, the sample model (its only version is picked for it), RS232_STD.
        /// </summary>
        private static string OffLine(Form f)
        {
            if (f is SelectScannerConfig)
            {
                // A type the database has no file for, or no type, leaves OK disabled.
                Find<ComboBox>(f, "Types_Box").SelectedItem = "1400i2D";
                // With the 1400i2D chosen, OK must stay disabled.
                Assert.False(Find<Button>(f, "OK_B").Enabled);
                Find<ComboBox>(f, "Types_Box").SelectedItem = "8300";
                // An index of -1 clears the choice, which must disable OK again before the 8300 is
                // chosen for good.
                Find<ComboBox>(f, "Types_Box").SelectedIndex = -1;
                Assert.False(Find<Button>(f, "OK_B").Enabled);
                Find<ComboBox>(f, "Types_Box").SelectedItem = "8300";
            }
            if (f is ChangeCurrentInterface)
            {
                Find<ListBox>(f, "InterfaceList").SelectedItem = "RS232_STD";
            }
            // The prompt titled No Scanner Detected, which asks about off-line mode, gets Yes;
            // every other form gets OK.
            return f.Text == "No Scanner Detected" ? "Yes" : "OK";
        }

        /// <summary>
        /// A settings store for an advanced user, the main window, and off-line mode entered
        /// through the Quick Manager's button.
        /// </summary>
        private static MasterMDI StartOffLine()
        {
            // The store is reset first, so values kept by earlier tests do not change what is
            // loaded.
            TestSupport.ResetSettings();
            MasterMDI.AdvancedUser = true;
            MasterMDI mdi = new MasterMDI();
            mdi.Show();
            OpenOffLine(mdi);
            return mdi;
        }

        private static ConfigManager OpenOffLine(MasterMDI mdi)
        {
            TestSupport.Answering(OffLine, () => ButtonOf(mdi.GetQuickManagerHandle(), "Configuration Manager").PerformClick());
            return mdi.GetConfigManager;
        }

        private static void Edit(ConfigManager cm, string tag, Func<Form, string> answer)
        {
            TreeView tree = Find<TreeView>(cm, "TagTree");
            // Matching on the name followed by " :" keeps a tag whose name only starts with the
            // given one from being picked.
            tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text.StartsWith(tag + " :"));
            TestSupport.Answering(answer, () => ButtonOf(cm, "Edit Tag").PerformClick());
        }

        private static string FileDialog(Form f, string path, string press)
        {
            // The path goes into the file dialog's editable ComboBox, and press is the button that
            // Answering then presses.
            TestSupport.AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            return press;
        }

        private static InterfaceValueEditor Row(Form editor, string interfaceName)
        {
            // Each interface has its own editor row, found by its group box caption, the name
            // followed by a colon.
            return TestSupport.AllControls(editor).OfType<InterfaceValueEditor>()
                .First(r => Find<GroupBox>(r, "groupBox1").Text == interfaceName + ":");
        }

        [Fact]
        public void OffLineEditSaveReloadAndLeave()
        {
            string tex = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tex");
            MasterMDI mdi = StartOffLine();
            ConfigManager cm = mdi.GetConfigManager;
            Assert.True(MasterMDI.ScannerInOffLineMode);
            // One at a time.
            Assert.Equal(new[] { "Configuration Manager Already Loaded.: Configuration Manager Already Loaded." },
                TestSupport.Answering(f => "OK", () => ButtonOf(mdi.GetQuickManagerHandle(), "Configuration Manager").PerformClick()));
            Assert.Contains("CI_BEEP_VOLUME : 5", Shown(cm));
            Assert.Contains("CI_BAUD_RATE : 9600", Shown(cm));

            bool refused = false;
            Edit(cm, "CI_BEEP_VOLUME", editor =>
            {
                TextBox volume = Find<TextBox>(Row(editor, "RS232_STD"), "TagEditText");
                volume.Text = "12";
                ButtonOf(editor, "OK").PerformClick();
                // A refused OK leaves the editor visible with no dialog result.
                refused = editor.Visible && editor.DialogResult == DialogResult.None;
                volume.Text = "7";
                // Apply To All copies 7 to every interface's row, which is why the saved file has
                // it in four blocks.
                ButtonOf(Row(editor, "RS232_STD"), "Apply To All").PerformClick();
                return "OK";
            });
            Assert.True(refused);
            Edit(cm, "CI_BAUD_RATE", editor =>
            {
                // The baud rate is changed for RS232_STD alone, so only one block of the file
                // carries it.
                Find<ComboBox>(Row(editor, "RS232_STD"), "EnumRangeBox").SelectedItem = "19200";
                return "OK";
            });
            Assert.Contains("CI_BEEP_VOLUME : 7", Shown(cm));
            Assert.Contains("CI_BAUD_RATE : 19200", Shown(cm));

            TestSupport.Answering(f => FileDialog(f, tex, "Save"), () => ButtonOf(cm, "Save Configuration File...").PerformClick());
            // Volume 7 in all four interface blocks; the baud rate only where it was changed.
            string[] lines = File.ReadAllLines(tex);
            Assert.Equal(4, lines.Count(l => l.StartsWith("010207")));
            Assert.Equal(1, lines.Count(l => l.StartsWith("020302")));
            cm.Close();
            // Closing the manager also leaves off-line mode, and the main window is left with no
            // scanner.
            Assert.False(MasterMDI.ScannerInOffLineMode);
            Assert.Null(mdi.Scanner);

            cm = OpenOffLine(mdi);
            // Reopening starts from the model's defaults again, with the volume back at 5.
            Assert.Contains("CI_BEEP_VOLUME : 5", Shown(cm));
            TestSupport.Answering(f => FileDialog(f, tex, "Open"), () => ButtonOf(cm, "Load Configuration File...").PerformClick());
            Assert.Contains("CI_BEEP_VOLUME : 7", Shown(cm));
            Assert.Contains("CI_BAUD_RATE : 19200", Shown(cm));
            // A code line that is not hex is refused, and what is shown stays.
            File.WriteAllLines(tex, lines.Select(l => l.StartsWith("010207") ? "010207DG" : l));
            Assert.Equal(new[] { "Invalid Config File.: Invalid Config File." },
                TestSupport.Answering(f => f.Text == "Invalid Config File." ? "OK" : FileDialog(f, tex, "Open"),
                    () => ButtonOf(cm, "Load Configuration File...").PerformClick()));
            // The refused load leaves the values shown before it.
            Assert.Contains("CI_BEEP_VOLUME : 7", Shown(cm));
            // So is a file of the header alone, which sets nothing.
            File.WriteAllLines(tex, lines.TakeWhile(l => !l.StartsWith("&")));
            Assert.Equal(new[] { "Invalid Config File.: Invalid Config File." },
                TestSupport.Answering(f => f.Text == "Invalid Config File." ? "OK" : FileDialog(f, tex, "Open"),
                    () => ButtonOf(cm, "Load Configuration File...").PerformClick()));
            Assert.Contains("CI_BEEP_VOLUME : 7", Shown(cm));
            cm.Close();

            Assert.False(MasterMDI.ScannerInOffLineMode);
            Assert.Null(mdi.Scanner);
            QuickManager qm = mdi.GetQuickManagerHandle();
            // With off-line mode over, both ways of connecting are enabled again.
            Assert.True(ButtonOf(qm, "Connect To Scanner").Enabled);
            // The menu item is found among the items one level below every top-level item of the
            // main window's menus.
            ToolStripMenuItem connect = TestSupport.AllControls(mdi).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>())
                .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Name == "connectToScannerToolStripMenuItem");
            Assert.True(connect.Enabled);
            mdi.Close();
            File.Delete(tex);
        }

        [Fact]
        public void ChangeInterfaceOffLine()
        {
            MasterMDI mdi = StartOffLine();
            string preselected = null;
            TestSupport.Answering(f =>
            {
                ListBox list = Find<ListBox>(f, "InterfaceList");
                preselected = (string)list.SelectedItem;
                list.SelectedItem = "USB_KBD";
                return "OK";
            }, () => ButtonOf(mdi.GetQuickManagerHandle(), "Change Interface").PerformClick());
            // The editor preselects the current interface.
            Assert.Equal("RS232_STD", preselected);
            // The chosen interface becomes the off-line scanner's current one.
            Assert.Equal("USB_KBD", mdi.Scanner.GetCurrentInterface().InterfaceName);
            mdi.GetConfigManager.Close();
            mdi.Close();
        }
    }
}
