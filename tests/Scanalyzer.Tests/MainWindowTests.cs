using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Scanalyzer.Base_Generics;
using Xunit;
using static Scanalyzer.Tests.TestSupport;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The main window's own jobs, driven through its menus as the user drives them.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Settings are reset for each test. The window is disposed even when an assert fails, so
        /// the next test starts without it.
        /// </summary>
        private static void WithMainWindow(Action<MasterMDI> body)
        {
            TestSupport.ResetSettings();
            MasterMDI mdi = new MasterMDI();
            try
            {
                mdi.Show();
                // Pending messages are handled so the window has finished showing before the body
                // runs.
                Application.DoEvents();
                body(mdi);
            }
            finally
            {
                mdi.Dispose();
            }
        }

        [Fact]
        public void StartUpShowsMainWindowWithQuickManager()
        {
            WithMainWindow(mdi =>
            {
                QuickManager qm = mdi.GetQuickManagerHandle();
                // At start-up the quick manager is the only MDI child.
                Assert.Same(qm, mdi.MdiChildren.Single());
                Assert.True(qm.Visible);
                // The "&" marks the menu mnemonic; the text changes to "&Disconnect" once
                // connected.
                Assert.Equal("Connect To &Scanner", MenuItem(mdi, "connectToScannerToolStripMenuItem").Text);
                Assert.False(MenuItem(mdi, "commandConsoleToolStripMenuItem").Available);
                Assert.False(MenuItem(mdi, "ConfigurationManagerToolStripMenuItem").Available);
                // The order of the visible buttons is asserted too.
                Assert.Equal(new[] { "Connect To Scanner", "ULE Script Editor" },
                    TestSupport.AllControls(qm).OfType<Button>().Where(b => b.Visible).Select(b => b.Text));
                Assert.Contains("Not Connected.", StatusText(mdi));
            });
        }

        [Fact]
        public void ConfigurationKeepsAdvancedUserAndHidesDebugModeWithoutAKey()
        {
            WithMainWindow(mdi =>
            {
                bool debugShown = true;
                string cezShown = null;
                Assert.Empty(TestSupport.Answering(f =>
                {
                    Find<CheckBox>(f, "AdvancedUser").Checked = true;
                    debugShown = Find<CheckBox>(f, "DebugMode").Visible;
                    cezShown = Find<TextBox>(f, "CEZFileText").Text;
                    return "OK";
                }, () => MenuItem(mdi, "configurationToolStripMenuItem").PerformClick()));

                Assert.False(debugShown);
                Assert.Equal(TestSupport.SampleCez, cezShown);
                Assert.True(MasterMDI.AdvancedUser);
                using (DataSaver d = new DataSaver())
                {
                    // The DebugMode checkbox was hidden without a key, so debug mode must stay at
                    // 0 even though the dialog was accepted.
                    Assert.Equal(0, d.GetInt("EnableDebugMode", 0));
                }
                using (DataSaver d = new DataSaver("FileBase"))
                {
                    Assert.Equal(TestSupport.SampleCez, d.GetString("CEZ", ""));
                }
            });
        }

        [Fact]
        public void SetComPortKeepsThePortAndCtrlPStepsToTheNext()
        {
            WithMainWindow(mdi =>
            {
                List<string> ports = ComPortDialog.ValidComPorts;
                // The last listed port is chosen so that Ctrl+P must wrap to the first. When no
                // port is listed, "/dev/ttyUSB7" is typed in and stays the choice.
                string chosen = ports.Count > 0 ? ports[ports.Count - 1] : "/dev/ttyUSB7";
                TestSupport.Answering(f =>
                {
                    f.Controls.OfType<ComboBox>().Single().Text = chosen;
                    return "OK";
                }, () => MenuItem(mdi, "setComPortToolStripMenuItem").PerformClick());
                Assert.Equal(chosen, new ComPortDialog().ComNumber);
                // The status text has a trailing space after the port.
                Assert.Contains("Using Com Port: " + chosen + " ", StatusText(mdi));

                // The last port wraps round to the first; with no ports the choice stays.
                object[] args = { new Message(), Keys.Control | Keys.P };
                // ProcessCmdKey is protected, hence reflection; true means the key was handled.
                Assert.True((bool)typeof(MasterMDI).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mdi, args));
                string next = ports.Count > 0 ? ports[0] : chosen;
                Assert.Equal(next, new ComPortDialog().ComNumber);
                Assert.Contains("Using Com Port: " + next + " ", StatusText(mdi));
            });
        }

        [Fact]
        public void AboutShowsVersionDatabaseSizeAndYear()
        {
            WithMainWindow(mdi =>
            {
                List<string> seen = TestSupport.Answering(f => "OK",
                    () => MenuItem(mdi, "versionToolStripMenuItem_AboutScanalyzer").PerformClick());
                string about = seen.Single();
                Assert.StartsWith("About Scanalyzer: Version: 1.0.0", about);
                // The database version shown is the size in bytes of the CEZ file.
                Assert.Contains("Database Version: " + new FileInfo(TestSupport.SampleCez).Length + "\n", about);
                // The year is taken from the clock at run time, so the test holds in any year.
                Assert.Contains("© " + DateTime.Now.Year + " Velrara", about);
            });
        }

        [Fact]
        public void ExitClosesTheMainWindow()
        {
            WithMainWindow(mdi =>
            {
                MenuItem(mdi, "exitToolStripMenuItem").PerformClick();
                Application.DoEvents();
                // Exit disposes the window; the Dispose in WithMainWindow's finally block is then
                // a repeated Dispose, which does nothing.
                Assert.True(mdi.IsDisposed);
            });
        }
    }
}
