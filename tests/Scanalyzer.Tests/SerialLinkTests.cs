using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Xunit;
using static Scanalyzer.Tests.TestSupport;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The jobs on the serial link, driven through the main window against the scanner stand-in
    /// (stubs/scanner_standin.py). The process must run with stubs/libptyshim.so preloaded.
    /// </summary>
    public class SerialLinkTests
    {
        /// <summary>
        /// The same item connects and disconnects; its text tells which it will do.
        /// </summary>
        private const string Connect = "connectToScannerToolStripMenuItem";

        /// <summary>
        /// The stand-in on a port of this test run, and the state it reports.
        /// </summary>
        internal sealed class StandIn : IDisposable
        {
            /// <summary>
            /// Each test process gets a port of its own in the 900–999 range: a process id of 12345
            /// gives 12345 % 100 = 45, so "/dev/ttyUSB945".
            /// </summary>
            public static readonly string Port = "/dev/ttyUSB" + (900 + Process.GetCurrentProcess().Id % 100);
            private readonly string state = Path.GetTempFileName();
            private readonly Process process;

            public StandIn(string options = "")
            {
                // The 300 ms restart is shorter than the 1000 RestartScannerTimeout set in Start,
                // so a reset scanner is back in time. Extra options come last.
                process = Process.Start(new ProcessStartInfo("python3", string.Format("{0} --link {1} --state {2} --reboot-ms 300 {3}",
                    Path.Combine(TestSupport.RepoRoot, "stubs", "scanner_standin.py"), Port, state, options))
                    { RedirectStandardOutput = true, UseShellExecute = false });
                Assert.Equal("ready " + Port, process.StandardOutput.ReadLine());
            }

            public Dictionary<string, string> State
            {
                // The file is read afresh on each access, so it shows the state at that moment.
                get { return File.ReadAllLines(state).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]); }
            }

            /// <summary>
            /// Stops the stand-in where it is, as a scanner that stops answering.
            /// </summary>
            public void Pause()
            {
                // SIGSTOP freezes the process: the port stays open, but nothing answers.
                Process.Start("kill", "-STOP " + process.Id).WaitForExit();
            }

            public void Dispose()
            {
                foreach (string signal in new[] { "-TERM ", "-CONT " })
                {
                    Process.Start("kill", signal + process.Id).WaitForExit();
                }
                process.WaitForExit(5000);
                File.Delete(state);
            }
        }

        /// <summary>
        /// Settings with the stand-in's port and short waits, and the main window.
        /// </summary>
        internal static MasterMDI Start(bool advancedUser = false)
        {
            TestSupport.ResetSettings();
            using (DataSaver d = new DataSaver())
            {
                // Short waits make failed connects and restarts show up quickly.
                d.SetString("InterMessageDelay", "10");
                d.SetString("RestartScannerTimeout", "1000");
                d.SetString("ConnectToScannerTimeout", "2000");
                d.SetString("EnterBootloaderDelay", "500");
                d.SetBool("AdvancedUser", advancedUser);
            }
            // The port is saved before the window is built, and the status text then shows it.
            new ComPortDialog().ComNumber = StandIn.Port;
            MasterMDI mdi = new MasterMDI();
            mdi.Show();
            Application.DoEvents();
            return mdi;
        }

        internal static void Close(MasterMDI mdi)
        {
            // Disposing the main window closes no child, so a Configuration Manager would stay
            // marked open for the next test.
            foreach (Form child in mdi.MdiChildren)
            {
                child.Close();
            }
            // The scanner is released before the window, so the port is free for the next test.
            if (mdi.Scanner != null)
            {
                mdi.Scanner.Dispose();
            }
            mdi.Dispose();
        }

        /// <summary>
        /// The stand-in and the main window connected to it.
        /// </summary>
        internal static void Connected(string options, Action<StandIn, MasterMDI> body)
        {
            using (StandIn scanner = new StandIn(options))
            {
                MasterMDI mdi = Start();
                try
                {
                    // A connect must raise no message at all.
                    Assert.Empty(Click(mdi, Connect, f => "OK"));
                    body(scanner, mdi);
                }
                finally
                {
                    Close(mdi);
                }
            }
        }

        internal static List<string> Click(MasterMDI mdi, string item, Func<Form, string> answer)
        {
            return TestSupport.Answering(answer, MenuItem(mdi, item).PerformClick);
        }

        [Fact]
        public void ConnectIdentifiesTheScannerAndShowsIt()
        {
            Connected("", (scanner, mdi) =>
            {
                Assert.Equal("8300", ScannerIdentifier.LastScannerInformation.ScannerType);
                Assert.True(mdi.Scanner.IsConnected);
                Assert.Contains("Using Com Port: " + StandIn.Port + "  ->  Connected to 8300, with files 830001.xml, DR8300.evt, 8300.jpg", StatusText(mdi));
                QuickManager qm = mdi.GetQuickManagerHandle();
                Assert.Contains(TestSupport.AllControls(qm).OfType<Label>(), l => l.Text == "Connected: 8300");
                Assert.NotNull(TestSupport.AllControls(qm).OfType<PictureBox>().Single().Image);
                Assert.Equal("&Disconnect", MenuItem(mdi, Connect).Text);
                Assert.True(MenuItem(mdi, "ConfigurationManagerToolStripMenuItem").Available);
                Assert.True(MenuItem(mdi, "changeInterfaceToolStripMenuItem").Available);
                Assert.True(MenuItem(mdi, "commandConsoleToolStripMenuItem").Available);
                Assert.False(MenuItem(mdi, "setComPortToolStripMenuItem").Enabled);
                // The request that was sent is logged in the port buffer with its time.
                Assert.Contains(mdi.GetAutoBuffer().GetMessages(), m => m.EndsWith(" TX: 01 03 01 1B E0"));
            });
        }

        [Fact]
        public void ConfigurationManagerShowsThenPushesTheScannersConfiguration()
        {
            Connected("--set 0103=0BB8", (scanner, mdi) =>
            {
                Assert.Empty(Click(mdi, "ConfigurationManagerToolStripMenuItem", f => "OK"));
                ConfigManager cm = mdi.GetConfigManager;
                TreeView tree = TestSupport.AllControls(cm).OfType<TreeView>().Single();
                Assert.Contains("CI_INTERFACE : RS232_STD", Nodes(tree.Nodes).Select(n => n.Text));
                Assert.Contains("CI_BEEP_FREQUENCY : 3000", Nodes(tree.Nodes).Select(n => n.Text));

                // A node must be selected before Edit Tag opens its editor.
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text.StartsWith("CI_BEEP_VOLUME :"));
                TestSupport.Answering(editor =>
                {
                    InterfaceValueEditor row = TestSupport.AllControls(editor).OfType<InterfaceValueEditor>()
                        .First(r => TestSupport.AllControls(r).OfType<GroupBox>().First().Text == "RS232_STD:");
                    TestSupport.AllControls(row).OfType<TextBox>().First(t => t.Name == "TagEditText").Text = "7";
                    return "OK";
                }, () => ButtonOf(cm, "Edit Tag").PerformClick());
                Assert.Empty(TestSupport.Answering(f => "OK", ButtonOf(cm, "Push Active to Scanner").PerformClick));

                Dictionary<string, string> state = scanner.State;
                // The push writes both the active and the user value; interface 0003 keeps its 05,
                // and the preset 0BB8 survives.
                Assert.Equal("07", state["active.0001.0102"]);
                Assert.Equal("07", state["user.0001.0102"]);
                Assert.Equal("05", state["active.0003.0102"]);
                Assert.Equal("0BB8", state["active.0003.0103"]);
                Assert.Equal("0001", state["interface"]);
                // The push resets the scanner exactly once, and the link comes back afterwards.
                Assert.Equal("1", state["resets"]);
                Assert.True(mdi.Scanner.IsConnected);
            });
        }

        [Fact]
        public void ChangeInterfaceSwitchesTheScannersInterface()
        {
            Connected("", (scanner, mdi) =>
            {
                Click(mdi, "changeInterfaceToolStripMenuItem", f =>
                {
                    TestSupport.AllControls(f).OfType<ListBox>().Single().SelectedItem = "USB_KBD";
                    return "OK";
                });
                Assert.Equal("0013", scanner.State["interface"]);
                Assert.Equal("USB_KBD", mdi.Scanner.GetCurrentInterface().InterfaceName);
            });
        }

        [Fact]
        public void DisconnectAsksWhetherToResetTheScanner()
        {
            Connected("", (scanner, mdi) =>
            {
                // Cancel leaves the scanner connected. A message is recorded as title and text
                // joined by ": ".
                Assert.Equal(new[] { "Would you like to reset the Scanner?: Would you like to reset the Scanner?" }, Click(mdi, Connect, f => "Cancel"));
                Assert.True(mdi.Scanner.IsConnected);

                // "No" disconnects without a reset, so the resets count stays 0.
                Click(mdi, Connect, f => "No");
                Assert.Null(mdi.Scanner);
                Assert.Equal("0", scanner.State["resets"]);

                Assert.Empty(Click(mdi, Connect, f => "OK"));
                // The Configuration Manager is opened so that disconnecting must hide it.
                Click(mdi, "ConfigurationManagerToolStripMenuItem", f => "OK");
                Click(mdi, Connect, f => "Yes");
                Assert.Null(mdi.Scanner);
                Assert.Equal("1", scanner.State["resets"]);
                Assert.False(mdi.GetConfigManager.Visible);
                Assert.Equal("Connect To &Scanner", MenuItem(mdi, Connect).Text);
                Assert.Contains("Disconnected", StatusText(mdi));

                // The scanner answers again once it has restarted.
                Assert.Empty(Click(mdi, Connect, f => "OK"));
                Assert.True(mdi.Scanner.IsConnected);
            });
        }

        [Fact]
        public void ReconnectReleasesTheOldScannerAndDisconnectStillAsks()
        {
            Connected("", (scanner, mdi) =>
            {
                ScannerAbstraction old = mdi.Scanner;
                // A reconnect must release the old scanner object and leave the new one connected.
                Assert.Empty(TestSupport.Answering(f => "OK", mdi.reConnetToScanner));
                Assert.False(old.IsConnected);
                Assert.True(mdi.Scanner.IsConnected);

                Assert.Equal(new[] { "Would you like to reset the Scanner?: Would you like to reset the Scanner?" }, Click(mdi, Connect, f => "No"));
                Assert.Null(mdi.Scanner);
            });
        }

        [Fact]
        public void ClosingTheMainWindowWhileConnected()
        {
            Connected("", (scanner, mdi) =>
            {
                // Cancel at the close prompt keeps the window and the connection.
                TestSupport.Answering(f => "Cancel", mdi.Close);
                Assert.False(mdi.IsDisposed);
                Assert.True(mdi.Scanner.IsConnected);

                TestSupport.Answering(f => "No", mdi.Close);
                Assert.True(mdi.IsDisposed);
                Assert.Equal("0", scanner.State["resets"]);

                MasterMDI again = Start();
                Assert.Empty(Click(again, Connect, f => "OK"));
                TestSupport.Answering(f => "Yes", again.Close);
                Assert.True(again.IsDisposed);
                Assert.Equal("1", scanner.State["resets"]);
            });
        }

        [Fact]
        public void ConnectWithoutAnAnsweringScannerSaysSoAndStaysUsable()
        {
            MasterMDI mdi = Start();
            try
            {
                Assert.Contains("Could Not Find The Specified Com Port On The System: " + StandIn.Port, Click(mdi, Connect, f => "OK").Single());
                Assert.Null(mdi.Scanner);
                using (new StandIn("--silent"))
                {
                    // "--silent" leaves the port present but unanswered.
                    Assert.Equal(new[] { "Unable To Communicate With The Scanner.: Sorry, Scanner type is not recognized.  Can not connect!" }, Click(mdi, Connect, f => "OK"));
                }
                Assert.Null(mdi.Scanner);
                // A port that is listed but will not open, after that failed connect.
                Process.Start("ln", "-s /nonexistent " + StandIn.Port).WaitForExit();
                try
                {
                    Assert.StartsWith("Scanner Communications Error!: ", Click(mdi, "recoverBootloaderScannerToolStripMenuItem", f => "OK").Last());
                }
                finally
                {
                    // The link is removed even on failure, since the next StandIn needs the same
                    // path.
                    File.Delete(StandIn.Port);
                }
                Assert.Null(mdi.Scanner);
                Assert.Equal("Connect To &Scanner", MenuItem(mdi, Connect).Text);
                using (new StandIn())
                {
                    Assert.Empty(Click(mdi, Connect, f => "OK"));
                    Assert.True(mdi.Scanner.IsConnected);
                    mdi.Scanner.Dispose();
                }
            }
            finally
            {
                mdi.Dispose();
            }
        }

        [Fact]
        public void ScannerLostAfterAResetAndReconnectIsReportedAsNotResponding()
        {
            MasterMDI mdi = Start();
            try
            {
                using (new StandIn())
                {
                    Click(mdi, Connect, f => "OK");
                    Click(mdi, Connect, f => "Yes");
                    Click(mdi, Connect, f => "OK");
                    Assert.True(mdi.Scanner.IsConnected);
                }
                List<string> seen = TestSupport.Answering(f => "OK", () => mdi.Scanner.GetScannerInformation());
                Assert.StartsWith("Non-responsive scanner!: ", seen.Single());
                Assert.Null(mdi.Scanner);
                Assert.Equal("Connect To &Scanner", MenuItem(mdi, Connect).Text);
            }
            finally
            {
                Close(mdi);
            }
        }

        /// <summary>
        /// Runs the read on the scanner of a stand-in started with the options, or paused when there
        /// are none: it must end with the one message of a scanner that stopped answering.
        /// </summary>
        private static T Lost<T>(string options, Func<ScannerAbstraction, T> read)
        {
            T result = default(T);
            Connected(options, (scanner, mdi) =>
            {
                if (options == "")
                {
                    scanner.Pause();
                }
                // Exactly one message, and the scanner is dropped afterwards.
                Assert.StartsWith("Non-responsive scanner!: ", TestSupport.Answering(f => "OK", () => result = read(mdi.Scanner)).Single());
                Assert.Null(mdi.Scanner);
            });
            return result;
        }

        [Fact]
        public void AScannerThatStopsAnsweringHalfwayThroughAReadIsReportedAndTheReadEnds()
        {
            // The event log after its one record, and the scanner information as its interface is read.
            Assert.Equal(4, Lost("--mute-after 002C:1", s => { s.GetStat(9); return s.GetEventLog(false); }).Count);
            Lost("--mute-after 0011:0", s => s.GetScannerInformation());
            // The configuration before its interface is read, before its first block, after a block
            // and as the next interface is chosen; the master configuration.
            foreach (string options in new[] { "", "--mute-after 0146:0", "--mute-after 0246:1", "--mute-after 0010:0" })
            {
                // A configuration cut off at any of these points comes back without a Factory.
                Assert.Null(Lost(options, s => s.GetFullConfig()).Factory);
            }
            Assert.Null(Lost("", s => s.GetMasterConfig()));
        }

        [Fact]
        public void ConfigurationManagerOnAScannerThatStoppedAnsweringSaysSoAndCloses()
        {
            foreach (string button in new[] { "Load Default Configuration", "Push Active to Scanner" })
            {
                Connected("", (scanner, mdi) =>
                {
                    Click(mdi, "ConfigurationManagerToolStripMenuItem", f => "OK");
                    ConfigManager cm = mdi.GetConfigManager;
                    scanner.Pause();
                    Assert.StartsWith("Non-responsive scanner!: ", TestSupport.Answering(f => "OK", ButtonOf(cm, button).PerformClick).Single());
                    // Losing the scanner must also dispose the Configuration Manager.
                    Assert.True(cm.IsDisposed);
                    Assert.Null(mdi.Scanner);
                });
            }
        }
    }
}
