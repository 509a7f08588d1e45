using System;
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
    /// File ▸ Manage / View Feature Key(s) against the scanner stand-in.
    /// </summary>
    public class FeatureKeyTests
    {
        [Fact]
        public void ViewShowsTheFeatureSetAndOnlyASecureUserWritesIt()
        {
            TestSupport.ResetSettings();
            using (DataSaver d = new DataSaver(@"Scanners\8300\FeatureKey"))
            {
                d.SetString("Scale", "1");
                d.SetString("Remote", "2");
                d.SetString("Imager", "4");
            }
            new ComPortDialog().ComNumber = "/dev/ttyUSB9";
            string state = Path.GetTempFileName();
            Process standIn = Process.Start(new ProcessStartInfo("python3", Path.Combine(TestSupport.RepoRoot, "stubs", "scanner_standin.py") + " --state " + state) { RedirectStandardOutput = true, UseShellExecute = false });
            MasterMDI mdi = new MasterMDI();
            try
            {
                Assert.Equal("ready /dev/ttyUSB9", standIn.StandardOutput.ReadLine());
                mdi.Show();
                TestSupport.Answering(f => "OK", () => mdi.connectToScannerToolStripMenuItem_Click(null, null));
                ToolStripMenuItem item = (ToolStripMenuItem)typeof(MasterMDI).GetField("manageFeatureKeyToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mdi);
                Assert.Equal("View Feature &Key(s)", item.Text);
                // The item stays disabled for a user without secure status, so its handler is called.
                MethodInfo click = typeof(MasterMDI).GetMethod("manageFeatureKeyToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<CheckedListBox> open = () =>
                {
                    click.Invoke(mdi, new object[] { item, EventArgs.Empty });
                    return TestSupport.AllControls(mdi.getFeatureKeyHandle).OfType<CheckedListBox>().Single();
                };
                Action<CheckedListBox, string> write = (list, name) =>
                {
                    list.SetItemChecked(list.Items.IndexOf(name), true);
                    list.Parent.Controls.OfType<Button>().Single().PerformClick();
                };

                SecurityHandler.userHasSecureStatus = true;
                CheckedListBox manage = open();
                Assert.StartsWith("Manage Feature Key(s)", manage.Parent.Text);
                Assert.Empty(manage.CheckedItems);
                manage.SetItemChecked(manage.Items.IndexOf("Scale"), true);
                write(manage, "Imager");
                Assert.Contains("featureset=0005", File.ReadAllText(state));
                Assert.Equal(new[] { "Imager", "Scale" }, manage.CheckedItems.Cast<string>().OrderBy(n => n));
                mdi.getFeatureKeyHandle.Close();

                SecurityHandler.userHasSecureStatus = false;
                CheckedListBox view = open();
                Assert.StartsWith("View Feature Key(s)", view.Parent.Text);
                Assert.Equal(new[] { "Imager", "Scale" }, view.CheckedItems.Cast<string>().OrderBy(n => n));
                write(view, "Remote");
                Assert.Contains("featureset=0005", File.ReadAllText(state));
            }
            finally
            {
                SecurityHandler.userHasSecureStatus = false;
                mdi.Dispose();
                standIn.Kill();
                standIn.WaitForExit();
                File.Delete(state);
            }
        }
    }
}
