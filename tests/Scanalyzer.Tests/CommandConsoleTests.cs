/*
 * Drives the Command Console through its buttons, menus and command box against
 * SerialLinkTests.StandIn, and checks the text of the console's one RichTextBox. Console connects
 * the main window, opens the console as an advanced user and closes it again afterwards, so each
 * test starts from a new connection. Send, WaitFor and Reply pair a typed command with the lines
 * its reply must leave, and they poll because replies are printed from other threads.
 * RefusedThenMended takes a set-up dialog through a refused OK and a second, corrected one before
 * the test presses what that dialog set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Scanalyzer.Application_Forms;
using Xunit;
using static Scanalyzer.Tests.TestSupport;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The Command Console's buttons and menus, with the main window connected to the scanner
    /// stand-in, whose host port is a second pseudo-terminal.
    /// </summary>
    public class CommandConsoleTests
    {
        /// <summary>
        /// The host port's name is the service port's name with USB swapped for ACM; the failure
        /// test appends a 0 to it to get a port that must not open.
        /// </summary>
        private static readonly string HostPort = SerialLinkTests.StandIn.Port.Replace("USB", "ACM");

        /// <summary>
        /// The console of an advanced user, opened from the main window connected to the stand-in.
        /// </summary>
        private static void Console(Action<SerialLinkTests.StandIn, MasterMDI, CommandConsole> body)
        {
            SerialLinkTests.Connected("", (scanner, mdi) =>
            {
                // The flag is set before the menu click, so the console is opened for an advanced
                // user.
                MasterMDI.AdvancedUser = true;
                // Any dialog shown while the console opens is answered OK.
                SerialLinkTests.Click(mdi, "commandConsoleToolStripMenuItem", f => "OK");
                CommandConsole cc = mdi.GetCommandConsole;
                try
                {
                    body(scanner, mdi, cc);
                }
                finally
                {
                    // Tests such as ExitClosesTheConsoleAndReEnablesItsMenu dispose the console
                    // themselves, and then it is not closed a second time; any dialog raised by
                    // closing is answered OK.
                    if (!cc.IsDisposed)
                    {
                        TestSupport.Answering(f => "OK", cc.Close);
                    }
                }
            });
        }

        private static string Text(CommandConsole cc)
        {
            // Single fails the test unless the console holds exactly one RichTextBox, so every
            // assertion reads the same text.
            return TestSupport.AllControls(cc).OfType<RichTextBox>().Single().Text;
        }

        /// <summary>
        /// A console line as FormatKeyValue writes it, less the value's padding.
        /// </summary>
        private static string Line(string key, string value)
        {
            // Keys are padded to 25 columns before the colon: Line("Scanner", "8300") is
            // "Scanner", 18 spaces, then ": 8300".
            return key.PadRight(25) + ": " + value;
        }

        private static void Press(CommandConsole cc, string button)
        {
            ButtonOf(cc, button).PerformClick();
        }

        /// <summary>
        /// Lets the console's other threads print until the text shows.
        /// </summary>
        private static void WaitFor(CommandConsole cc, string text)
        {
            // At most 100 rounds of 50 ms, about five seconds, and each round pumps the message
            // loop so that printed text can reach the box; the Assert then fails with the whole
            // text if it never appeared.
            for (int i = 0; i < 100 && !Text(cc).Contains(text); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Contains(text, Text(cc));
        }

        /// <summary>
        /// Types the command into the command box and sends it with the Send button.
        /// </summary>
        private static void Send(CommandConsole cc, string command, string awaited)
        {
            // The command box is the console's only ComboBox, and its text is set directly rather
            // than typed key by key.
            TestSupport.AllControls(cc).OfType<ComboBox>().Single().Text = command;
            Press(cc, "Send");
            WaitFor(cc, awaited);
        }

        /// <summary>
        /// The lines a typed command and its reply leave in the console.
        /// </summary>
        private static string Reply(string command, string response, string ascii)
        {
            // Each value is padded to 20 columns, the quoted Ascii value included: for Reply("00
            // 99", "15", "{0x15}") the quoted "{0x15}" is 8 characters, followed by 12 spaces. The
            // closing blank line means the match also checks where the block ends.
            return Line("Command", command.PadRight(20)) + "\n" + Line("Response", response.PadRight(20)) + "\n"
                + Line("Ascii", ("\"" + ascii + "\"").PadRight(20)) + "\n\n";
        }

        private static DataGridView Grid(Form f)
        {
            return TestSupport.AllControls(f).OfType<DataGridView>().Single();
        }

        /// <summary>
        /// Opens a set-up dialog from the console's menu and types the rows; the first is refused
        /// on OK. Once the dialog's message has gone, the dialog must still be open with every row:
        /// then that row's command or id is mended and OK pressed again.
        /// </summary>
        private static void RefusedThenMended(CommandConsole cc, string menu, string mended, params string[][] rows)
        {
            // The first form Answering sees is kept as the dialog and gets the rows; the second is
            // the message raised when OK is refused.
            Form dialog = null;
            bool kept = false;
            // A Windows Forms timer ticks on the UI thread, so its check runs only after the
            // answer to the message has returned and the message has gone.
            System.Windows.Forms.Timer later = new System.Windows.Forms.Timer();
            later.Interval = 300;
            later.Tick += (s, e) =>
            {
                later.Stop();
                // The extra row is the grid's row for new entries, which Rows.Count includes while
                // adding rows is allowed; a lower count would mean a row was lost on refusal.
                kept = dialog.Visible && Grid(dialog).Rows.Count == rows.Length + 1;
                if (kept)
                {
                    // Column 1 holds the refused command or id of the first row.
                    Grid(dialog).Rows[0].Cells[1].Value = mended;
                    ButtonOf(dialog, "OK").PerformClick();
                }
            };
            // Both the dialog and the message are answered OK; the first OK is refused, the mended
            // one from the timer is not.
            List<string> seen = TestSupport.Answering(f =>
            {
                if (dialog == null)
                {
                    dialog = f;
                    foreach (string[] row in rows)
                    {
                        Grid(f).Rows.Add(row);
                    }
                }
                else
                {
                    later.Start();
                }
                return "OK";
            }, MenuItem(cc, menu).PerformClick);
            later.Dispose();
            // One entry in the returned list means only the refusal was reported, and the mended
            // OK raised nothing more.
            Assert.Single(seen);
            Assert.True(kept);
        }

        [Fact]
        public void GetVersionAfterClearShowsTheScannersInformation()
        {
            Console((scanner, mdi, cc) =>
            {
                // Clear Screen must empty the box, so the lines checked below come only from Get
                // Version.
                Press(cc, "Clear Screen");
                Assert.Equal("", Text(cc));
                // Get Version runs inside Answering, so any dialog it raises is answered OK
                // instead of blocking the test.
                TestSupport.Answering(f => "OK", () => Press(cc, "Get Version"));
                Assert.Contains(Line("Scanner", "8300"), Text(cc));
                Assert.Contains(Line("ROM", "DR8300"), Text(cc));
                Assert.Contains(Line("Interface", "RS232_STD"), Text(cc));
                Assert.Contains(Line("Serial", "SN00012345"), Text(cc));
            });
        }

        /// <summary>
        /// Two refused commands, logged by the scanner as one event of its .evt file.
        /// </summary>
        private static void TwoRefusedCommands(CommandConsole cc)
        {
            // The first command is typed without a space and the second with one, and both are
            // printed as spaced byte pairs.
            Send(cc, "0099", Reply("00 99", "15", "{0x15}"));
            Send(cc, "00 98", Reply("00 98", "15", "{0x15}"));
        }

        private static string EventLine(string module, string code)
        {
            // The columns are 7, 35 and 40 wide and left-aligned, then 8, a colon and 8, then 10
            // and 8 right-aligned. Only module and code change, so the raw and decoded logs are
            // checked against one layout.
            return string.Format("{0,-7}{1,-35}{2,-40}{3,-8}:{4,-8}{5,10}{6,8}", "01", module, code, "00000098", "2", "0", "2");
        }

        [Fact]
        public void GetEventLogDecodesTheEventsWithTheModelsEvtFile()
        {
            Console((scanner, mdi, cc) =>
            {
                TwoRefusedCommands(cc);
                Press(cc, "Get Event Log");
                Assert.Contains(EventLine("HostInterface", "Host_not_responding"), Text(cc));
            });
        }

        [Fact]
        public void GetRawEventLogShowsTheEventCodes()
        {
            Console((scanner, mdi, cc) =>
            {
                TwoRefusedCommands(cc);
                Press(cc, "Get Raw Event Log");
                // The raw log shows numbers for module and code where the decoded log shows names
                // from the .evt file.
                Assert.Contains(EventLine("03", "01"), Text(cc));
            });
        }

        [Fact]
        public void GetEnhancedEventLogShowsTheScannersTexts()
        {
            Console((scanner, mdi, cc) =>
            {
                TwoRefusedCommands(cc);
                Press(cc, "Get Enhanced Event Log");
                Assert.Contains("Host_not_responding: 2 time(s), last data 00000098, at 0 hours", Text(cc));
            });
        }

        [Fact]
        public void GetStatisticsReadsTheStatisticsChosenInTheSetUp()
        {
            Console((scanner, mdi, cc) =>
            {
                // Resets comes with the value ZZ, which is refused and then mended to 03; the
                // other two rows are Power on seconds and Commands refused.
                RefusedThenMended(cc, "statisticsToolStripMenuItem", "03",
                    new[] { "Resets", "ZZ" }, new[] { "Power on seconds", "0" }, new[] { "Commands refused", "02" });
                TwoRefusedCommands(cc);
                Press(cc, "Get Statistics");
                // The three lines starting at the first Power on seconds line; the mended Resets
                // row is printed after the two rows that followed it in the set-up.
                string[] lines = Text(cc).Split('\n').SkipWhile(l => !l.StartsWith("Power on seconds")).Take(3).ToArray();
                // Power on seconds keeps counting, so its last hex byte and its decimal value are
                // matched by pattern, not by exact text.
                Assert.Matches(@"^Power on seconds     : 00 00 00 0\d +\d {5}Days: 0, Hours: 0, Minutes: 0, Seconds: \d+$", lines[0]);
                // Each value is shown as four hex bytes and then in decimal, here 2 after
                // TwoRefusedCommands.
                Assert.Equal("Commands refused     : 00 00 00 02            2", lines[1]);
                Assert.Equal("Resets               : 00 00 00 00            0", lines[2]);
            });
        }

        [Fact]
        public void GetEnhancedStatisticsShowsTheScannersCounters()
        {
            Console((scanner, mdi, cc) =>
            {
                TwoRefusedCommands(cc);
                Press(cc, "Get Enhanced Statistics");
                // The counters follow a heading that names the model, one name and value per line.
                Assert.Contains("Statistics of the 8300\nPower on seconds: ", Text(cc));
                Assert.Contains("\nCommands refused: 2\nResets: 0\nConfiguration writes: 0\nLabels read: 0\n", Text(cc));
            });
        }

        [Fact]
        public void TypedHexAndQuotedTextCommandsGetTheirReplies()
        {
            Console((scanner, mdi, cc) =>
            {
                // Quoted text goes as its ASCII bytes, so "Q" becomes 51 after the four hex bytes.
                Send(cc, "0010 0530 \"Q\"", Reply("00 10 05 30 51", "06", "{0x06}"));
                // The write is checked in the scanner's State before it is read back.
                Assert.Equal("51", scanner.State["active.0001.0530"]);
                // The read returns 51, which the Ascii line prints as Q.
                Send(cc, "00110530", Reply("00 11 05 30", "51", "Q"));
            });
        }

        [Fact]
        public void EnterSendsAndTheHistoryListsEachCommandOnceNewestFirst()
        {
            Console((scanner, mdi, cc) =>
            {
                ComboBox box = TestSupport.AllControls(cc).OfType<ComboBox>().Single();
                // OnKeyPress is protected, so it is called through reflection to raise a carriage
                // return as Enter would, without focus or real key input.
                MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (string command in new[] { "0011 0102", "0099", "0011 0102" })
                {
                    box.Text = command;
                    keyPress.Invoke(box, new object[] { new KeyPressEventArgs('\r') });
                    // The box is emptied after each send.
                    Assert.Equal("", box.Text);
                }
                // The history is checked only after the last reply, since replies come in on other
                // threads.
                WaitFor(cc, Line("Response", "05"));
                // A repeated command is not added again and keeps its place, so 0099 leads the
                // list although 0011 0102 was sent last.
                Assert.Equal(new[] { "0099", "0011 0102" }, box.Items.Cast<string>());
            });
        }

        [Fact]
        public void MalformedCommandsGetTheProgramsMessageAndAreNotSent()
        {
            Console((scanner, mdi, cc) =>
            {
                // An odd number of hex digits, an unclosed quote and a non-hex character each get
                // the message.
                Send(cc, "0011 010", "Invalid String:  0011 010");
                Send(cc, "0010 0530 \"Q", "Invalid String:  0010 0530 \"Q");
                Send(cc, "0011 01G2", "Invalid String:  0011 01G2");
                // Line("Command", "") is only the padded key and ": ", so this checks that no
                // Command line was printed at all.
                Assert.DoesNotContain(Line("Command", ""), Text(cc));
            });
        }

        [Fact]
        public void SecuredCommandIsRefusedWithoutSecureStatus()
        {
            Console((scanner, mdi, cc) =>
            {
                // The auto buffer's count is taken before and compared after, showing the command
                // never went to the scanner.
                int sent = mdi.GetAutoBuffer().GetMessages().Count();
                Send(cc, "0240 02", Line("Error Response", "BasicFRSScanner: INVALID SECURITY LEVEL FOR COMMAND."));
                Assert.Equal(sent, mdi.GetAutoBuffer().GetMessages().Count());
            });
        }

        [Fact]
        public void CustomButtonsSendTheirCommandWithTheBytesPrompted()
        {
            Console((scanner, mdi, cc) =>
            {
                // Version's command 0G1 is refused and mended to 01 1b. The third column is the
                // number of bytes prompted for: Version, with 0, asks nothing, and Read Tag, with
                // 2, opens a prompt.
                RefusedThenMended(cc, "buttonsToolStripMenuItem", "01 1b", new[] { "Version", "0G1", "0" }, new[] { "Read Tag", "0011", "2" });
                Press(cc, "Version");
                // The mended command is sent as typed and printed in upper case.
                Assert.Contains(Line("Version Send", "01 1B"), Text(cc));
                Assert.Contains(Line("Version Recv", "00 2A 31 30 44 52 38 33 30 30"), Text(cc));
                bool[] okEnabled = new bool[2];
                TestSupport.Answering(f =>
                {
                    TextBox bytes = TestSupport.AllControls(f).OfType<TextBox>().Single();
                    bytes.Text = "01";
                    okEnabled[0] = ButtonOf(f, "OK").Enabled;
                    bytes.Text = "01 03";
                    okEnabled[1] = ButtonOf(f, "OK").Enabled;
                    return "OK";
                }, () => Press(cc, "Read Tag"));
                // OK stays disabled until the prompt holds two bytes, and those bytes are appended
                // to the button's command to give 00 11 01 03.
                Assert.Equal(new[] { false, true }, okEnabled);
                Assert.Contains(Line("Read Tag Send", "00 11 01 03"), Text(cc));
                Assert.Contains(Line("Read Tag Recv", "07 D0"), Text(cc));
            });
        }

        [Fact]
        public void SaveToFileWritesTheConsoleText()
        {
            Console((scanner, mdi, cc) =>
            {
                // A new folder under the temp path, so the file written is only this test's.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                using (DataSaver d = new DataSaver("FolderSaver"))
                {
                    // With the folder stored under CONSOLE_LOG, the save dialog opens there and
                    // only a file name has to be typed.
                    d.SetString("CONSOLE_LOG", folder);
                }
                TestSupport.Answering(f =>
                {
                    // The file name box is the dialog's ComboBox that is still empty.
                    TestSupport.AllControls(f).OfType<ComboBox>().Single(c => c.Text == "").Text = "console.log";
                    return "Save";
                }, () => Press(cc, "Save To File"));
                // The file matches the console text exactly, and that text is not empty: it
                // already holds the version lines printed when the console opened.
                Assert.Equal(Text(cc), File.ReadAllText(Path.Combine(folder, "console.log")));
                Assert.Contains(Line("Serial", "SN00012345"), Text(cc));
                Directory.Delete(folder, true);
            });
        }

        [Fact]
        public void TimeoutsAreHiddenWithoutASecurityKey()
        {
            Console((scanner, mdi, cc) =>
            {
                // Available is false for a hidden item whether or not its menu is shown; Console
                // sets no security key.
                Assert.False(MenuItem(cc, "advancedOptionsToolStripMenuItem").Available);
            });
        }

        [Fact]
        public void ExitClosesTheConsoleAndReEnablesItsMenu()
        {
            Console((scanner, mdi, cc) =>
            {
                MenuItem(cc, "exitToolStripMenuItem").PerformClick();
                Assert.True(cc.IsDisposed);
                // Closing also clears the console's open flag, which leaves the main window's menu
                // item enabled again.
                Assert.False(CommandConsole.CC_WindowIsOpen);
                Assert.True(MenuItem(mdi, "commandConsoleToolStripMenuItem").Enabled);
            });
        }

        [Fact]
        public void HostPortModeShowsWhatTheScannerSendsThereAndReturnsToTheScanner()
        {
            Console((scanner, mdi, cc) =>
            {
                ToolStripMenuItem hostMode = MenuItem(cc, "enterHostPortModeToolStripMenuItem");
                TestSupport.Answering(f =>
                {
                    // The first ComboBox of the dialog takes the port name.
                    TestSupport.AllControls(f).OfType<ComboBox>().First().Text = HostPort;
                    return "OK";
                }, hostMode.PerformClick);
                Assert.Contains("Now Connected to Host Port.", Text(cc));
                Assert.DoesNotContain("UNABLE TO CONNECT", Text(cc));
                // In host-port mode the main window holds no scanner, and the console's scanner
                // buttons are disabled.
                Assert.Null(mdi.Scanner);
                Assert.False(ButtonOf(cc, "Get Version").Enabled);

                // What the scanner sends on its host port is printed after "From Scanner :", and
                // each command typed here makes it send one line.
                Send(cc, "\"T\"", Line("From Scanner :", "400000000015"));
                // The scanner's reset command, sent to the host port, locks nothing.
                Send(cc, "001A", Line("From Scanner :", "400000000022"));
                // Two sends leave the scanner's labels count at 2.
                Assert.Equal("2", scanner.State["labels"]);
                Assert.True(Find<MenuStrip>(cc, "CommandConsoleFileMenuStrip").Enabled);
                Assert.True(Find<MenuStrip>(mdi, "mainScanalyzerMenuStrip").Enabled);

                // A second click on the same item leaves host-port mode and connects the service
                // port again.
                TestSupport.Answering(f => "OK", hostMode.PerformClick);
                Assert.Contains("Now Connected to Service Port.", Text(cc));
                Assert.True(mdi.Scanner.IsConnected);
                Assert.True(ButtonOf(cc, "Get Version").Enabled);
            });
        }

        [Fact]
        public void AHostPortThatCannotOpenLeavesTheConsoleOnTheScanner()
        {
            Console((scanner, mdi, cc) =>
            {
                ToolStripMenuItem hostMode = MenuItem(cc, "enterHostPortModeToolStripMenuItem");
                TestSupport.Answering(f =>
                {
                    TestSupport.AllControls(f).OfType<ComboBox>().First().Text = HostPort + "0";
                    return "OK";
                }, hostMode.PerformClick);
                Assert.Contains("UNABLE TO CONNECT TO HOST COM PORT!", Text(cc));
                Assert.DoesNotContain("Now Connected to Host Port.", Text(cc));
                // The item keeps its entry text, so the console never switched modes.
                Assert.Equal("&Enter Host Port Mode", hostMode.Text);
                Assert.True(ButtonOf(cc, "Get Version").Enabled);
                Assert.True(mdi.Scanner.IsConnected);
            });
        }
    }
}
