using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Scanalyzer.Base_Generics;
using Xunit;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// File ▸ Manage / View Feature Key(s), with the main window connected to the scanner stand-in
    /// and three features defined for its type.
    /// </summary>
    public class FeatureKeyTests : IDisposable
    {
        private static readonly string Port = "/dev/ttyUSB" + (800 + Process.GetCurrentProcess().Id % 100);
        private string state = Path.GetTempFileName();
        private Process standIn;
        private MasterMDI mdi;

        public FeatureKeyTests()
        {
            TestSupport.ResetSettings();
            using (DataSaver d = new DataSaver(@"Scanners\8300\FeatureKey"))
            {
                d.SetString("Scale", "1");
                d.SetString("Remote", "2");
                d.SetString("Imager", "4");
            }
            new ComPortDialog().ComNumber = Port;
            standIn = Process.Start(new ProcessStartInfo("python3", Path.Combine(TestSupport.RepoRoot, "stubs", "scanner_standin.py") + " --link " + Port + " --state " + state) { RedirectStandardOutput = true, UseShellExecute = false });
            mdi = new MasterMDI();
            try
            {
                Assert.Equal("ready " + Port, standIn.StandardOutput.ReadLine());
                mdi.Show();
                TestSupport.Answering(f => "OK", () => mdi.connectToScannerToolStripMenuItem_Click(null, null));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            SecurityHandler.userHasSecureStatus = false;
            mdi.Dispose();
            foreach (string signal in new[] { "-TERM ", "-CONT " })
            {
                Process.Start("kill", signal + standIn.Id).WaitForExit();
            }
            standIn.WaitForExit();
            File.Delete(state);
        }

        private ToolStripMenuItem Item
        {
            get { return (ToolStripMenuItem)typeof(MasterMDI).GetField("manageFeatureKeyToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mdi); }
        }

        /// <summary>
        /// Clicks the menu item and returns the feature list of the window it opens.
        /// </summary>
        private CheckedListBox Open()
        {
            Item.PerformClick();
            return TestSupport.AllControls(mdi.getFeatureKeyHandle).OfType<CheckedListBox>().Single();
        }

        private static void Write(CheckedListBox list, string name)
        {
            list.SetItemChecked(list.Items.IndexOf(name), true);
            list.Parent.Controls.OfType<Button>().Single().PerformClick();
        }

        [Fact]
        public void ViewShowsTheFeatureSetAndOnlyASecureUserWritesIt()
        {
            Assert.Equal("View Feature &Key(s)", Item.Text);
            SecurityHandler.userHasSecureStatus = true;
            CheckedListBox manage = Open();
            Assert.StartsWith("Manage Feature Key(s)", manage.Parent.Text);
            Assert.Empty(manage.CheckedItems);
            manage.SetItemChecked(manage.Items.IndexOf("Scale"), true);
            Write(manage, "Imager");
            Assert.Contains("featureset=0005", File.ReadAllText(state));
            Assert.Equal(new[] { "Imager", "Scale" }, manage.CheckedItems.Cast<string>().OrderBy(n => n));
            mdi.getFeatureKeyHandle.Close();

            SecurityHandler.userHasSecureStatus = false;
            CheckedListBox view = Open();
            Assert.StartsWith("View Feature Key(s)", view.Parent.Text);
            Assert.Equal(new[] { "Imager", "Scale" }, view.CheckedItems.Cast<string>().OrderBy(n => n));
            Write(view, "Remote");
            Assert.Contains("featureset=0005", File.ReadAllText(state));
            mdi.getFeatureKeyHandle.Close();

            // Disconnected, the item goes with the other scanner menus.
            TestSupport.Answering(f => "No", () => mdi.connectToScannerToolStripMenuItem_Click(null, null));
            Assert.Null(mdi.Scanner);
            Assert.False(Item.Available);
        }

        [Fact]
        public void AScannerThatStopsAnsweringDuringAWriteClosesTheWindow()
        {
            SecurityHandler.userHasSecureStatus = true;
            CheckedListBox list = Open();
            FeatureKey window = mdi.getFeatureKeyHandle;
            Process.Start("kill", "-STOP " + standIn.Id).WaitForExit();
            List<string> seen = TestSupport.Answering(f => "OK", () => Write(list, "Scale"));
            Assert.Contains(seen, s => s.StartsWith("Non-responsive scanner!"));
            Application.DoEvents();
            Assert.True(window.IsDisposed);
            Assert.Null(mdi.Scanner);
        }
    }
}
