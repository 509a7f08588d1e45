/*
 * Drives the File menu's feature-key item of a main window connected to a StandIn scanner started
 * with feature set 0005. xUnit builds a new instance for each test, so every test gets a freshly
 * started window, three feature definitions stored for type 8300 and a new connection, and Dispose
 * closes both the window and the StandIn. The tests open the window through the menu item and
 * check what it shows. They also check that it writes nothing in view mode and that the scanner is
 * disconnected when it is flagged, or found, not communicating.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Field initializers run before the constructor body, so the StandIn is running before the
        /// window starts and connects to it.
        /// </summary>
        private SerialLinkTests.StandIn scanner = new SerialLinkTests.StandIn("--featureset 0005");
        private MasterMDI mdi;

        public FeatureKeyTests()
        {
            mdi = SerialLinkTests.Start();
            // The values 1, 2 and 4 are single bits, so feature set 0005 matches Scale (1) plus
            // Imager (4), the two that the view test expects checked.
            using (DataSaver d = new DataSaver(@"Scanners\8300\FeatureKey"))
            {
                d.SetString("Scale", "1");
                d.SetString("Remote", "2");
                d.SetString("Imager", "4");
            }
            TestSupport.Answering(f => "OK", () => mdi.connectToScannerToolStripMenuItem_Click(null, null));
        }

        public void Dispose()
        {
            SerialLinkTests.Close(mdi);
            scanner.Dispose();
        }

        private ToolStripMenuItem Item
        {
            // The menu item is a private field and is read by reflection each time it is used.
            get { return (ToolStripMenuItem)typeof(MasterMDI).GetField("manageFeatureKeyToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mdi); }
        }

        /// <summary>
        /// Clicks the menu item and returns the feature list of the window it opens.
        /// </summary>
        private CheckedListBox Open()
        {
            Item.PerformClick();
            // Single throws if the opened window has no CheckedListBox or more than one.
            return TestSupport.AllControls(mdi.getFeatureKeyHandle).OfType<CheckedListBox>().Single();
        }

        private static void Write(CheckedListBox list, string name)
        {
            // IndexOf returns -1 for a name not in the list, and SetItemChecked then throws
            // ArgumentOutOfRangeException.
            list.SetItemChecked(list.Items.IndexOf(name), true);
            list.Parent.Controls.OfType<Button>().Single().PerformClick();
        }

        [Fact]
        public void ViewShowsTheFeatureSetAndCannotWriteIt()
        {
            Assert.Equal("View Feature &Key(s)", Item.Text);
            CheckedListBox view = Open();
            Assert.StartsWith("View Feature Key(s)", view.Parent.Text);
            Assert.Equal(new[] { "Imager", "Scale" }, view.CheckedItems.Cast<string>().OrderBy(n => n));
            // The list is disabled, yet Write still checks an item and presses the button; the
            // StandIn's feature set must stay 0005.
            Assert.False(view.Enabled);
            Write(view, "Remote");
            Assert.Equal("0005", scanner.State["featureset"]);
            mdi.getFeatureKeyHandle.Close();

            // Disconnected, the item goes with the other scanner menus.
            TestSupport.Answering(f => "No", () => mdi.connectToScannerToolStripMenuItem_Click(null, null));
            Assert.Null(mdi.Scanner);
            Assert.False(Item.Available);
        }

        [Fact]
        public void OpeningWithTheScannerFlaggedNotCommunicatingDisconnectsIt()
        {
            // The flag is set before the click, so opening shows the error message and drops the
            // connection instead of reading the feature set.
            mdi.CurrentScannerNotCommunicating = true;
            List<string> seen = TestSupport.Answering(f => "OK", Item.PerformClick);
            Assert.StartsWith("Can not continue with current action.: ", seen.Single());
            Assert.Null(mdi.Scanner);
            Assert.False(Item.Available);
            Assert.Equal("Connect To &Scanner", TestSupport.MenuItem(mdi, "connectToScannerToolStripMenuItem").Text);
        }

        [Fact]
        public void AScannerThatStopsAnsweringWhileTheSetIsReadClosesTheWindow()
        {
            // Pause stops the StandIn from answering, so reading the feature set fails with the
            // non-responsive message.
            scanner.Pause();
            List<string> seen = TestSupport.Answering(f => "OK", Item.PerformClick);
            Assert.Contains(seen, s => s.StartsWith("Non-responsive scanner!"));
            // DoEvents runs the queued window messages, so the window's close has taken effect
            // before IsDisposed is checked.
            Application.DoEvents();
            Assert.True(mdi.getFeatureKeyHandle.IsDisposed);
            Assert.Null(mdi.Scanner);
        }
    }
}
