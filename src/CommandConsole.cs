/*
 * Provides a console window that sends hex commands to the scanner and shows the replies, along
 * with buttons for version, event logs, statistics and user-defined custom commands. Typed text
 * passes through ConvertString, which turns quoted text into hex and checks it. The bytes then go
 * either to a thread-pool send through Scanner.SendSecureMessage or, in host port mode, straight
 * to a SerialPort that HostThreadProc polls on a background thread. All output goes through
 * CommandConsoleAppendLine, which marshals to the UI thread, keeps the whole transcript in the
 * field sb, and treats "DO_CLOSE_RESET" as a sentinel. On that sentinel it closes this window and
 * the configuration window and unlocks the main window after a scanner reset. State shared with
 * the rest of the program lives in the static CC_WindowIsOpen and in MasterMDI, which owns the
 * scanner connection this form reads on each use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Scanalyzer.Base_Generics;
using Scanalyzer.Application_Forms;
using Scanalyzer.DialogBoxes;
using System.IO.Ports;
using Microsoft.Win32;
using System.Drawing;

namespace Scanalyzer
{
    public partial class CommandConsole : Form
    {
        // statics
        public static bool CC_WindowIsOpen = false;

        // instance vars
        Logger Log;
        /// <summary>
        /// Set when the typed command converts to "001A" outside host port mode, cleared again on
        /// Load; other code reads it through wasResetCommandSent.
        /// </summary>
        bool resetCMDsent = false;
        /// <summary>
        /// Texts of the designer-built buttons, captured in the constructor; DoRemoval keeps any
        /// panel button whose text appears here and removes every other one.
        /// </summary>
        List<string> PermButtons = new List<string>();

        /// <summary>
        /// Filled by DisplayVersion from the "Scanner" entry of the scanner information and passed
        /// to StatisticsConfiguration; stays "" when that entry is absent.
        /// </summary>
        string ScannerID = "";

        /// <summary>
        /// Toggles rather than sets the enabled state, so two calls restore the original state;
        /// from a non-UI thread it posts itself with BeginInvoke and returns before the toggle has
        /// happened.
        /// </summary>
        public void lockUnlock()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(this.lockUnlock));
            }
            else
            {
                this.Enabled = !this.Enabled;
                this.Refresh();
            }
        }
        
        /// <summary>
        /// Sets, rather than toggles, the enabled state of the button panel and menu strip; it does
        /// not marshal, so it has to run on the UI thread.
        /// </summary>
        public void LockCommandConsoleButtons(bool lockVal)
        {
            commandConsoleButtonContainer.Enabled = !lockVal;
            CommandConsoleFileMenuStrip.Enabled = !lockVal;
        }

        /// <summary>
        /// Whole console transcript; each appended line rebuilds ConsoleText.Text from it, and
        /// ClearButton_Click replaces it with a new builder.
        /// </summary>
        StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Distinct command texts typed so far; Stack.ToArray yields them newest first, which is
        /// the order the drop-down is refilled in.
        /// </summary>
        readonly Stack<string> commandlist = new Stack<string>();


        /// <summary>
        /// Turns off the MDI's command console entry while this window exists;
        /// CommandConsole_FormClosing turns it back on.
        /// </summary>
        public CommandConsole()
        {
            InitializeComponent();

            this.Log = new Logger(this);
            this.Log.Log("Loading Command Console.");
            this.ShowInTaskbar = true;
            
            // Disable command console access from the MDI.
            MasterMDI mdiHandle = MasterMDI.GetMasterMDI;
            mdiHandle.SetMDICommandConsoleEnabled = false;
           
            // The host port mode menu entry is offered only to advanced users; the advanced
            // options menu below depends separately on the registry security level.
            if( true == MasterMDI.AdvancedUser )
            {
                enterHostPortModeToolStripMenuItem.Visible = true;
                enterHostPortModeToolStripMenuItem.Enabled = true;
            }
            else
            {
                enterHostPortModeToolStripMenuItem.Visible = false;
                enterHostPortModeToolStripMenuItem.Enabled = false;
            }

            // Must run before UpdateButtons, because at this point the panel holds only designer
            // buttons and any text not recorded here would be removed as a custom button.
            foreach (Control c in commandConsoleButtonContainer.Controls)
            {
                PermButtons.Add(c.Text);
            }

            UpdateButtons();

            // check to see if we are an advanced user.
            if (SecurityHandler.SecurityLevelInRegistry)
            {
                advancedOptionsToolStripMenuItem.Visible = true;
                advancedOptionsToolStripMenuItem.Enabled = true;
            }
            else
            {
                advancedOptionsToolStripMenuItem.Visible = false;
                advancedOptionsToolStripMenuItem.Enabled = false;
            }

        }

        /// <summary>
        /// Read through MasterMDI on every use, so it reflects reconnects and is null after a reset
        /// or while host port mode holds the serial port.
        /// </summary>
        private ScannerAbstraction Scanner { get { return MasterMDI.GetMasterMDI.Scanner; } }

        /// <summary>
        /// DisplayVersion queries the scanner here, so loading the form needs a live scanner
        /// connection; focus goes to the command box so typing can start at once.
        /// </summary>
        private void CommandConsole_Load(object sender, EventArgs e)
        {
            this.Log.Log("Command Console Loading.");
            DisplayVersion();
            CommandText.SetToolTip(CommandDropDown, "Any strings enclosed in \"text\" will be converted to HEX.");
            ButtonToolTip.SetToolTip(commandConsoleButtonContainer, "Create Custom Command Buttons in the Configuration -> Buttons Window.");
            ActiveControl = this.CommandDropDown;
            CC_WindowIsOpen = true;
            resetCMDsent = false;
        }


        /// <summary>
        /// Does nothing once the window is marked closed; from another thread it posts the close to
        /// the console instance MasterMDI returns rather than to this one.
        /// </summary>
        public void CloseCommandConsoleWindow()
        {
            if (CC_WindowIsOpen)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(MasterMDI.GetMasterMDI.GetCommandConsole.CloseCommandConsoleWindow));
                }
                else
                {
                    this.Close();
                }
            }
        }


        /// <summary>
        /// Reads and writes the static flag, so the value is shared by every instance of the form.
        /// </summary>
        public bool getCCWindow_State
        {
            get { return CC_WindowIsOpen; }
            set { CC_WindowIsOpen = value; }
        }

        /// <summary>
        /// Converts the string ["InputString"] -> [HEX OUTPUT STRING]
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        string ConvertString(string s)
        {
            // This local builder collects error text and shadows the transcript field; any text in
            // it means failure, and the method then returns null.
            StringBuilder sb = new StringBuilder();

            if (s.Contains("\""))
            {
                char[] quote = { '\"' };
                List<int> indexOfQuotes = new List<int>();
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == quote[0])
                    {
                        indexOfQuotes.Add(i);
                    }
                }

                // An odd count, such as in 01 "AB, is an error and stops any quote replacement.
                if (0 != indexOfQuotes.Count % 2)
                {
                    string errorString = "Quotation marks unbalanced and must be used in pairs. \n";
                    sb.Append(errorString);
                }

                Dictionary<string, string> quoteStringToHexString = new Dictionary<string, string>();

                if (0 == sb.Length)
                {
                    // Quote positions are taken in pairs; for 01 "AB" 02 the quotes sit at 3 and
                    // 6, so start is 3, end is 7, and the key is "AB" with its quotes, mapped to
                    // the hex that StringToHEXAscii gives for AB.
                    while (0 < indexOfQuotes.Count)
                    {
                        int start = indexOfQuotes[0];
                        int end = indexOfQuotes[1] + 1;
                        indexOfQuotes.RemoveRange(0, 2);


                        string quotedString = s.Substring(start, (end - start));
                        quoteStringToHexString[quotedString] = SupportFunctions.StringToHEXAscii(quotedString.Substring(1, quotedString.Length - 2));
                    }

                    // The dictionary holds each quoted text once, and Replace swaps every
                    // occurrence of it in the string.
                    foreach (var kvp in quoteStringToHexString)
                    {
                        s = s.Replace(kvp.Key, kvp.Value);

                    }
                }
            }

            // remove any additional white space 
            s = s.Replace(" ", "");
            // This whitespace stripping runs after quote substitution, so spaces inside quotes
            // were already converted as characters and are not lost.
            s = s.Replace("\t", "");
            s = s.Replace("\n", "");
            s = s.Replace("\r", "");            

            // Checked only if the quotes were valid: an odd digit count, such as 1A0 with three
            // digits, fails, since each byte needs two hex digits; after that, every character
            // must parse as hex.
            if (0 == sb.Length)
            {
                if (0 != s.Length % 2)
                {
                    string errorString = "Invalid Number of Bytes... Text must be 2 ^ N Bytes \n";
                    sb.Append(errorString);
                }

                else if(!SupportFunctions.TryHexStringToByteArray(s, out byte[] _))
                {
                    string errorstring = "String contains invalid hex characters: \n";
                    sb.Append(errorstring);
                }
            }


            // On success the compact hex string is returned; on failure the errors and the cleaned
            // string are logged and null tells the caller to print "Invalid String".
            if (0 == sb.Length)
            {
                return s;
            }
            else
            {
                sb.Append("String: " + s);
                Log.Error(sb.ToString());
                return null;
            }
        }

        public bool wasResetCommandSent()
        {
            return resetCMDsent;
        }

        /// <summary>
        /// Also reached from CommandDropDown_KeyPress when Enter is pressed; an empty box is
        /// ignored and leaves the text as it is.
        /// </summary>
        private void SendCmd_Click_1(object sender, EventArgs e)
        {
            if ("" == CommandDropDown.Text)
            {
                return;
            }

            string returnHexString = ConvertString(CommandDropDown.Text);

            if (null != returnHexString)
            {
                // Upper-casing lets lowercase input match the reset check: 00 1a becomes 001a in
                // ConvertString and 001A here.
                returnHexString = returnHexString.ToUpper();
                // The upper-cased hex "001A" sent to the scanner is treated as the reset command.
                // The UI is locked here and stays locked until the sentinel handler in
                // CommandConsoleAppendLine unlocks it.
                if ("001A" == returnHexString && !hostPortMode)
                {
                    resetCMDsent = true;

                    ConfigManager cm = MasterMDI.GetMasterMDI.GetConfigManager;

                    if (null != cm)
                    {
                        // Pushing to the scanner from the configuration window is turned off
                        // before the reset is sent.
                        cm.activateDeactivatePushActiveToScanner(false);
                        cm.Refresh();
                    }
                    MasterMDI.GetMasterMDI.LockTheMainFileMenuStrip(true);
                    MasterMDI.GetMasterMDI.GetQuickManagerHandle().LockTheQuickManagerButtonPanel();
                    commandConsoleButtonContainer.Enabled = false;
                    CommandConsoleFileMenuStrip.Enabled = false;

                    CommandConsoleAppendLine("Resetting and Reconnecting Scanner... This will take a moment.");
                    this.Invalidate();
                }

                // The echoed command is the spaced form of the bytes actually sent.
                byte[] sendBytes = SupportFunctions.HexStringToByteArray(returnHexString);
                ByteMessage bm = new ByteMessage(sendBytes);
                FormatKeyValue("Command", bm.ToSpacedString());
                // History is compared by raw typed text, so 00 1A and 001A are stored as two
                // entries even though they send the same bytes.
                if (!commandlist.Contains(CommandDropDown.Text))
                {
                    commandlist.Push(CommandDropDown.Text);
                    CommandDropDown.Items.Clear();

                    CommandDropDown.Items.AddRange(commandlist.ToArray());
                }

                // In host port mode the bytes go straight to the serial port and any reply is
                // shown by HostThreadProc; otherwise the send runs on the thread pool so the UI
                // does not block while waiting for the scanner.
                if (hostPortMode)
                {

                    currentHostPort.Write(sendBytes, 0, sendBytes.Length);
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(SendInvokeMessage, returnHexString);
                }
            }
            else
            {
                string nullCMDString = "Invalid String:  " + CommandDropDown.Text;
                CommandConsoleAppendLine(nullCMDString);
                CommandConsoleAppendLine("");
            }

            // Every non-empty entry is cleared, whether it was sent or rejected.
            CommandDropDown.Text = "";
        }

        /// <summary>
        /// Runs on a thread-pool thread; output reaches the console through FormatKeyValue and
        /// CommandConsoleAppendLine, which marshal to the UI thread. A successful reply has its
        /// header and checksum stripped, then is shown once as hex and once as display text.
        /// </summary>
        private void SendInvokeMessage(object state)
        {
            if (state is string hs)
            {
                try
                {
                    hs = hs.ToUpper();
                    string response = "";
                    int attempts = 0;

                    if (Scanner.SendSecureMessage(hs, ref response, attempts))
                    {
                        ScanalyzerHelperFunctions helper_functions = new ScanalyzerHelperFunctions();
                        string formatted_response = helper_functions.StripHeaderAndChecksum(response);
                        FormatKeyValue("Response", formatted_response);

                        string ConvertedResponse = SupportFunctions.BytesToDisplayString(SupportFunctions.HexStringToByteArray(formatted_response));
                        FormatKeyValue("Ascii", "\"" + ConvertedResponse + "\"");
                    }
                    else
                    {
                        // For a reset the send is expected to fail, because the scanner restarts
                        // before answering.
                        if ("001A" == hs)
                        {
                            // then we sent a reset command.
                            string ret_msg = hs + ": Scanner reset before response could be received.";
                            FormatKeyValue("Error Sending", ret_msg);
                            FormatKeyValue("Error Response", response);
                        }
                        else
                        {
                            FormatKeyValue("Error Sending", hs);
                            FormatKeyValue("Error Response", response);
                        }
                    }
                    CommandConsoleAppendLine("");
                    // The sentinel is queued after any reset attempt, successful or not, so the UI
                    // locked at send time is always handed to the reset handling.
                    if ("001A" == hs)
                    {
                        CommandConsoleAppendLine("DO_CLOSE_RESET");
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions here are only logged; the console shows nothing for them. The
                    // reset sentinel is still queued to a console that remains, so the UI locked at
                    // send time is unlocked.
                    Log.Error("Caught Exception in SendInvokeMessage: {0}", exc.Message);
                    if ("001A" == hs && !this.IsDisposed)
                    {
                        CommandConsoleAppendLine("DO_CLOSE_RESET");
                    }
                }
            }
        }

        /// <summary>
        /// Prints application details, then every scanner information pair in the dictionary's
        /// enumeration order, taking the first remaining key each pass; it fails if no scanner is
        /// connected.
        /// </summary>
        void DisplayVersion()
        {
            Dictionary<string, string> SI = Scanner.GetScannerInformation();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            FormatKeyValue("Copyright 2017", fileVersionInfo.CompanyName);
            FormatKeyValue(fileVersionInfo.ProductName, fileVersionInfo.ProductVersion);
            FormatKeyValue("Current Date", DateTime.Now.ToLongDateString());
            FormatKeyValue("Current Time", DateTime.Now.ToLongTimeString());
            CommandConsoleAppendLine("\n");


            List<string> scannerInformationKeys = new List<string>(SI.Keys);

            while (0 < scannerInformationKeys.Count)
            {
                string remove = scannerInformationKeys[0];
                FormatKeyValue(scannerInformationKeys[0], SI[scannerInformationKeys[0]]);
                scannerInformationKeys.Remove(remove);
            }

            CommandConsoleAppendLine("");

            if (SI.ContainsKey("Scanner"))
            {
                ScannerID = SI["Scanner"];
            }
        }

        /// <summary>
        /// Both parts are made printable first; the key is padded to 25 columns and the value to
        /// 20, and longer text is not cut. For example, "Command" becomes Command followed by 18
        /// spaces, then ": ".
        /// </summary>
        void FormatKeyValue(string FirstKey, string FirstValue)
        {
            CommandConsoleAppendLine(
                (SupportFunctions.MakePrintableString(FirstKey)).PadRight(25) + ": " +
                (SupportFunctions.MakePrintableString(FirstValue)).PadRight(20));
        }

        // Win32 MB_TOPMOST, which has no named member in MessageBoxOptions.
        const MessageBoxOptions TopMostMessageBox = (MessageBoxOptions)DefinedValues.MB_TOPMOST;

        /// <summary>
        /// Invoke is synchronous, so a background caller waits until its line is shown, which keeps
        /// lines in call order.
        /// </summary>
        void CommandConsoleAppendLine(string s)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { this.CommandConsoleAppendLine(s); }));

                return;
            }


            // The sentinel is never written to the transcript. A temporary top-most owner form
            // keeps the message box in front; afterwards the MDI scanner is cleared, an open
            // configuration window is closed, this window closes, and the main menu and
            // QuickManager panel are unlocked.
            if ("DO_CLOSE_RESET" == s)
            {
                Form f = new Form(); f.TopMost = true;
                MessageBox.Show(f, "Scanner Has Reset.", "Scanner Reset Detected.", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                f.Dispose();

                MasterMDI.GetMasterMDI.Scanner = null;
                ConfigManager gcm = MasterMDI.GetMasterMDI.GetConfigManager;

                if (null != gcm)
                {
                    if (gcm.getCMWindow_State())
                    {
                        gcm.Close();
                    }
                }
                this.Close();
                commandConsoleButtonContainer.Enabled = false;
                MasterMDI.GetMasterMDI.LockTheMainFileMenuStrip(false);
                MasterMDI.GetMasterMDI.GetQuickManagerHandle().UnLockTheQuickManagerButtonPanel();
                return;
            }

            // Every line goes to the transcript and the log; the whole text is reassigned each
            // time, and placing the caret at the end scrolls to the newest line. An exception from
            // the control is swallowed, leaving the line in sb and the log.
            sb.AppendLine(s);
            this.Log.Log("Console Line: {0}", s);
            try
            {
                ConsoleText.Text = sb.ToString();
                ConsoleText.SelectionStart = ConsoleText.Text.Length;
                ConsoleText.ScrollToCaret();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handler of the GetVersion button: it reprints version details and refreshes ScannerID.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DisplayVersion();
        }

        /// <summary>
        /// Only the on-screen transcript is cleared; lines already logged stay in the log.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e)
        {
            sb = new StringBuilder();
            ConsoleText.Text = "";
            this.Invalidate();
        }

        /// <summary>
        /// Prints the event log with false passed to GetEventLog; the GetRawEventLog button below
        /// passes true.
        /// </summary>
        private void GetEventLog_Click(object sender, EventArgs e)
        {
            List<string> eventStringList = Scanner.GetEventLog(false);

            foreach (string eventString in eventStringList)
            {
                CommandConsoleAppendLine(eventString);
            }
        }

        private void GetEventLog_Click2(object sender, EventArgs e)
        {
            List<string> eventStringList = Scanner.GetEventLog(true);

            foreach (string eventString in eventStringList)
            {
                CommandConsoleAppendLine(eventString);
            }
        }

        /// <summary>
        /// Starts in the folder last stored under CONSOLE_LOG, or the current directory; the folder
        /// is remembered only when the user confirms, and the text written is what the console
        /// control shows.
        /// </summary>
        void SaveConsole()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            using (DataSaver    folderSaver = new DataSaver("FolderSaver"))
            {
                sfd.InitialDirectory = folderSaver.GetString("CONSOLE_LOG", Directory.GetCurrentDirectory());
                sfd.Filter = "Log File (.log)|*.log";
                if (DialogResult.OK == sfd.ShowDialog())
                {
                    folderSaver.SetString("CONSOLE_LOG", Path.GetDirectoryName(sfd.FileName));
                    File.WriteAllText(sfd.FileName, ConsoleText.Text);
                }
            }
        }


        private void saveToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveConsole();
        }

        private void SaveToFile_Click(object sender, EventArgs e)
        {
            SaveConsole();
        }

        /// <summary>
        /// Opens the statistics configuration for the scanner identified by ScannerID.
        /// </summary>
        private void statisticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StatisticsConfiguration sc = new StatisticsConfiguration(ScannerID);
            sc.ShowDialog();
        }

        /// <summary>
        /// Strips spaces, left-pads to eight hex digits and parses the result; for example 01 2C
        /// becomes 0000012C, which is 300. More than eight digits returns int.MinValue as an
        /// overflow marker.
        /// </summary>
        public int GetMSBF(string bytes)
        {
            string NewString = bytes.Replace(" ", "");
            if (8 < NewString.Length)
            {
                // over flow
                return int.MinValue;
            }
            else if (8 > NewString.Length)
            {
                for (; 8 != NewString.Length; NewString = ("0" + NewString)) ;
            }


            return (int)SupportFunctions.HexStringToInt(NewString);

        }

        /// <summary>
        /// Hex is padded to 12 columns and the decimal value right-aligned in 12 more: 012C gives
        /// 012C, eight spaces, nine spaces, then 300. On overflow only the padded hex is returned.
        /// </summary>
        public string AddAppend(string bytes)
        {
            int value = GetMSBF(bytes);
            if (int.MinValue == value)
            {
                return bytes.PadRight(12);
            }

            return bytes.PadRight(12) + value.ToString().PadLeft(12);
        }

        /// <summary>
        /// Each configured stat is queried and its result built; the name column is as wide as the
        /// longest answered name plus five, and stats that got no answer print whatever result
        /// their entry already holds.
        /// </summary>
        private void GetStatistics_Click(object sender, EventArgs e)
        {
            StatisticsConfiguration sc = new StatisticsConfiguration(ScannerID);

            List<StatsCommands> stats = sc.GetStats();

            int maxLengthName = 0;

            foreach (StatsCommands s in stats)
            {
                string resultingBytes = null;
                if (null != Scanner)
                {
                    if (null != s && null != s.value)
                    {
                        resultingBytes = Scanner.GetStat(s.value);
                        if (null != resultingBytes)
                        {
                            maxLengthName = Math.Max(maxLengthName, s.Name.Length);
                            ScanalyzerHelperFunctions sh_funcs = new ScanalyzerHelperFunctions();
                            string BytesString = sh_funcs.StripHeaderAndChecksum(resultingBytes);
                            s.result = AddAppend(BytesString);
                            // Any stat whose name contains SECOND in any case is also shown as a
                            // duration: 90061 gives Days 1, Hours 1, Minutes 1, Seconds 1.
                            if (s.Name.ToUpper().Contains("SECOND"))
                            {
                                int val = GetMSBF(BytesString);
                                TimeSpan ts = new TimeSpan(0, 0, val);
                                string str = String.Format("Days: {0}, Hours: {1}, Minutes: {2}, Seconds: {3}",
                                    ts.Days, ts.Hours, ts.Minutes, ts.Seconds
                                    );
                                s.result += ("     " + str);
                            }
                        }
                    }
                }


            }

            maxLengthName += 5;

            foreach (StatsCommands s in stats)
            {

                CommandConsoleAppendLine(s.Name.PadRight(maxLengthName) + ": " + s.result);
            }
            CommandConsoleAppendLine("");
        }

        /// <summary>
        /// Clearing hostPortMode here before Close means the FormClosing handler does not run the
        /// host-port exit path.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (hostPortMode)
            {
                currentHostPort.Close();
                currentHostPort.Dispose();
                currentHostPort = null;
                hostPortMode = false;
            }
            this.Close();
        }

        /// <summary>
        /// Custom buttons are rebuilt only when the editor is confirmed.
        /// </summary>
        private void buttonsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ButtonEditor be = new ButtonEditor();
            if (DialogResult.OK == be.ShowDialog())
            {
                UpdateButtons();
            }
        }

        /// <summary>
        /// Matches are gathered first because the controls collection cannot change while it is
        /// being enumerated; each removed button is also disposed.
        /// </summary>
        private void DoRemoval()
        {
            List<Control> RemoveButtons = new List<Control>();
            foreach (Control c in commandConsoleButtonContainer.Controls)
            {
                if (!PermButtons.Contains(c.Text))
                {
                    RemoveButtons.Add(c);
                }
            }

            foreach (Control c in RemoveButtons)
            {
                commandConsoleButtonContainer.Controls.Remove(c);
                c.Dispose();
            }
        }

        /// <summary>
        /// Maps each generated button to its definition, so the shared b_Click handler can find the
        /// command from the sender.
        /// </summary>
        Dictionary<Button, CustomButton> CustomButtons = new Dictionary<Button, CustomButton>();
        /// <summary>
        /// Each new button starts at the size of the panel's first control, the designer's
        /// SaveToFile, and may grow through AutoSize; the panel must hold at least one control.
        /// </summary>
        private void UpdateButtons()
        {
            DoRemoval();

            CustomButtons.Clear();

            Size maxSize = commandConsoleButtonContainer.Controls[0].Size;
            List<CustomButton> buttons = ButtonEditor.GetButtons();
            foreach (CustomButton cb in buttons)
            {
                Button b = new Button();
                b.Text = cb.ButtonName;
                b.AutoSize = true;
                b.Click += new EventHandler(b_Click);
                b.Size = maxSize;
                commandConsoleButtonContainer.Controls.Add(b);
                CustomButtons.Add(b, cb);

            }

            commandConsoleButtonContainer.Invalidate();
        }

        /// <summary>
        /// When a definition asks for bytes, the prompted hex is appended to its command, and
        /// cancelling sends nothing; a missing map entry raises a SystemException, which is shown
        /// on the console.
        /// </summary>
        private void b_Click(object sender, EventArgs e)
        {
            try
            {
                Button b = (Button)sender;

                CustomButton cb = CustomButtons[b];
                string BaseString = cb.Command;

                if (cb.PromptForBytes > 0)
                {
                    BytePrompt prompt = new BytePrompt(cb.PromptForBytes);
                    if (DialogResult.OK != prompt.ShowDialog())
                    {
                        return;
                    }
                    BaseString += prompt.HexStringBytes;
                }

                ccb_ButtonSend(BaseString, b.Text);
            }
            catch (SystemException exp)
            {
                this.CommandConsoleAppendLine("FAILED SYSTEM EXCEPTION: " + exp.Message);
            }
        }

        /// <summary>
        /// Sends synchronously on the UI thread, so the form waits for the reply; the hex is not
        /// run through ConvertString first.
        /// </summary>
        private void ccb_ButtonSend(string HexString, string name)
        {
            ByteMessage bm = new ByteMessage(SupportFunctions.HexStringToByteArray(HexString));
            FormatKeyValue(name + " Send", bm.ToSpacedString());

            string response = "";

            if (Scanner.SendSecureMessage(HexString, ref response, 0))
            {
                ScanalyzerHelperFunctions helper_functions = new ScanalyzerHelperFunctions();
                string formatted_response = helper_functions.StripHeaderAndChecksum(response);
                FormatKeyValue(name + " Recv", formatted_response);

                string ConvertedResponse = SupportFunctions.BytesToDisplayString(SupportFunctions.HexStringToByteArray(formatted_response));
                FormatKeyValue("Ascii", "\"" + ConvertedResponse + "\"");
            }
            else
            {
                FormatKeyValue("Error Sending", name);
            }
            CommandConsoleAppendLine("");
        }

        /// <summary>
        /// A carriage return from Enter sends the command just as the Send button does.
        /// </summary>
        private void CommandDropDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            char enter = '\r';
            if (enter == e.KeyChar)
            {
                this.SendCmd_Click_1(sender, e);
            }
        }

        /// <summary>
        /// Shows the timeouts dialog modally.
        /// </summary>
        private void timeoutsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Timeouts to = new Timeouts();
            to.ShowDialog();

        }


        /// <summary>
        /// Clearing the flag first lets HostThreadProc's loop end; after 100 ms a thread still
        /// running is aborted, and only then is the port closed and released.
        /// </summary>
        private void UnmakeHostPort()
        {
            hostPortMode = false;
            Thread.Sleep(100);
            if (HostThread.IsAlive)
            {
                HostThread.Abort();
                Log.Error("Host thread did not exit properly, aborting thread.");
            }
            HostThread = null;
            currentHostPort.Close();
            currentHostPort.Dispose();
            currentHostPort = null;
        }
        /// <summary>
        /// Builds the port from the HOST_PORT settings without showing the dialog: parity index 0
        /// to 4 maps to None, Odd, Even, Mark, Space, any other index stays None, and stop bits are
        /// Two only for 2, otherwise One.
        /// </summary>
        private void MakeHostPort()
        {
            ComPortDialog host = new ComPortDialog("HOST_PORT");


            Parity parity = Parity.None;
            switch (host.Parity)
            {
                case (0):
                    parity = System.IO.Ports.Parity.None;
                    break;
                case (1):
                    parity = Parity.Odd;
                    break;
                case (2):
                    parity = Parity.Even;
                    break;
                case (3):
                    parity = Parity.Mark;
                    break;
                case (4):
                    parity = Parity.Space;
                    break;
                default:
                    break;
            }


            StopBits stopBits = StopBits.One;
            switch (host.StopBits)
            {
                case (1):
                    break;
                case (2):
                    stopBits = StopBits.Two;
                    break;
                default:
                    break;
            }

            // ComNumber is used as the port name.
            currentHostPort = new SerialPort(host.ComNumber, host.Baud, parity, host.DataBits, stopBits);

            currentHostPort.RtsEnable = true;

            // Sets a 500 ms read timeout on the port.
            currentHostPort.ReadTimeout = 500;
            try
            {
                currentHostPort.Open();
                HostThread = new Thread(new ThreadStart(HostThreadProc));
                HostThread.Name = "Host_Thread";
                HostThread.IsBackground = true;
                // The flag must be set before Start, or the thread's loop would exit at once. If
                // Open throws, the flag stays false, which the caller takes as the failure.
                hostPortMode = true;
                HostThread.Start();
            }
            catch
            {
                Log.Log("Experienced error attempting to open host port!  Is the scanner still connected?");
                currentHostPort.Dispose();
                currentHostPort = null;
            }
        }

        /// <summary>
        /// An active host port session is ended through the same toggle handler, which also
        /// reconnects the scanner, before the window is marked closed.
        /// </summary>
        private void CommandConsole_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (hostPortMode)
            {
                enterHostPortModeToolStripMenuItem_Click(sender, e);
            }
            CC_WindowIsOpen = false;

            // Enable command console access from the MDI.
            MasterMDI mdiHandle = MasterMDI.GetMasterMDI;
            mdiHandle.SetMDICommandConsoleEnabled = true;

        }

        /// <summary>
        /// Shared between the UI thread and HostThread; hostPortMode is the loop condition of
        /// HostThreadProc.
        /// </summary>
        bool hostPortMode = false;
        Thread HostThread = null;
        SerialPort currentHostPort = null;
        /// <summary>
        /// Polls about every millisecond, collecting received text; pending text is printed only
        /// after 100 polls in a row bring nothing, so a reply split into chunks that arrive 20
        /// polls apart resets the counter and prints as one block.
        /// </summary>
        public void HostThreadProc()
        {

            const int BUFFSIZE = 1024;
            // This local buffer holds only unprinted serial data and shadows the transcript field.
            StringBuilder sb = new StringBuilder(BUFFSIZE);
            char[] cBuff = new char[BUFFSIZE];

            int cntSleep = 0;

            while (hostPortMode)
            {
                string str = null;
                try
                {
                    // Nothing waiting reads as "": Mono's ReadExisting would instead wait
                    // ReadTimeout and throw, so a chunk would never be flushed.
                    str = (0 < currentHostPort.BytesToRead) ? currentHostPort.ReadExisting() : "";
                }
                catch
                {
                    Log.Log("Host port seems to not be communicating.");
                }

                // A failed read leaves str null, so that pass neither counts toward nor triggers a
                // flush.
                if (null != str)
                {
                    if (0 < str.Length)
                    {
                        sb.Append(str);

                        cntSleep = 0;
                    }


                    if (0 < sb.Length)
                    {
                        if (100 <= cntSleep)
                        {
                            FormatKeyValue("From Scanner :", sb.ToString());
                            CommandConsoleAppendLine("\n");
                            sb.Remove(0, sb.Length);
                            cntSleep = 0;
                        }
                        else
                        {
                            cntSleep++;
                        }
                    }
                }

                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Entering needs a confirmed port dialog and an existing scanner connection; without
        /// either it returns and nothing changes. The scanner connection is then disposed so the
        /// device can come up on the host port.
        /// </summary>
        private void enterHostPortModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!hostPortMode)
            {
                ComPortDialog cpd = new ComPortDialog("HOST_PORT");
                if (DialogResult.OK != cpd.ShowDialog())
                {
                    return;
                }

                if (null != MasterMDI.GetMasterMDI.Scanner)
                {
                    MasterMDI.GetMasterMDI.Scanner.Dispose();
                    MasterMDI.GetMasterMDI.Scanner = null;
                }
                else
                {
                    return;
                }

                int tim = 0;

                bool connectionAvailable = false;


                // Every 10 ms the registry's SERIALCOMM list is searched for a value equal to the
                // chosen port name; the wait also ends once tim reaches
                // MasterMDI.RestartScannerTimeout, which tim counts in milliseconds, so a timeout
                // of 5000 allows about 500 passes.
                while (false == connectionAvailable)
                {
                    RegistryKey CommKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM", false);

                    string USBScannerReadIdentifier = cpd.ComNumber;

                    foreach (var item in CommKey.GetValueNames())
                    {
                        if (USBScannerReadIdentifier == CommKey.GetValue(item).ToString())
                        {
                            connectionAvailable = true;
                            break;
                        }
                    }
                    CommKey.Close();

                    Thread.Sleep(10);
                    tim += 10;
                    if (TimeSpan.FromMilliseconds(tim).TotalMilliseconds >= MasterMDI.RestartScannerTimeout)
                    {
                        connectionAvailable = true;
                    }
                }


                MakeHostPort();
                // A host port that did not open, busy or absent, leaves the console on the service
                // port: the scanner is reconnected and the failure reported.
                if (!hostPortMode)
                {
                    MasterMDI.GetMasterMDI.connectToScannerToolStripMenuItem_Click(sender, e);
                    CommandConsoleAppendLine("UNABLE TO CONNECT TO HOST COM PORT!");
                    return;
                }
                // These buttons talk to Scanner, which is null while the serial port is in host
                // mode.
                GetVersion.Enabled = false;
                GetEventLog.Enabled = false;
                GetRawEventLog.Enabled = false;
                GetRawEventLog.Enabled = false;
                GetStatistics.Enabled = false;
                GetEnhancedStatistics.Enabled = false;
                GetEnhancedEventLog.Enabled = false;
                CommandConsoleAppendLine("Now Connected to Host Port.");
                enterHostPortModeToolStripMenuItem.Text = "&Exit Host Port Mode";
                enterHostPortModeToolStripMenuItem.Checked = true;
                // The same tim test tells a wait that ended by timeout; in that case the scanner
                // connection is restarted and the failure text printed.
                if (TimeSpan.FromMilliseconds(tim).TotalMilliseconds >= MasterMDI.RestartScannerTimeout)
                {
                    MasterMDI.GetMasterMDI.connectToScannerToolStripMenuItem_Click(sender, e);
                    CommandConsoleAppendLine("UNABLE TO CONNECT TO HOST COM PORT!");
                }
            }
            else
            {
                // Leaving stops the reader thread and closes the port, reconnects the scanner
                // through the MDI, then re-enables the query buttons and restores the menu entry.
                UnmakeHostPort();

                MasterMDI.GetMasterMDI.connectToScannerToolStripMenuItem_Click(sender, e);
                GetVersion.Enabled = true;
                GetEventLog.Enabled = true;
                GetRawEventLog.Enabled = true;
                GetRawEventLog.Enabled = true;
                GetStatistics.Enabled = true;
                GetEnhancedStatistics.Enabled = true;
                GetEnhancedEventLog.Enabled = true;
                CommandConsoleAppendLine("Now Connected to Service Port.");
                enterHostPortModeToolStripMenuItem.Text = "&Enter Host Port Mode";
                enterHostPortModeToolStripMenuItem.Checked = false;
            }
        }
        /// <summary>
        /// Prints each line of the enhanced statistics log.
        /// </summary>
        private void GetEnhancedStatsLog_Click(object sender, EventArgs e)
        {
            List<string> eventStringList = Scanner.GetEnhancedStatsLog();

            foreach (string eventString in eventStringList)
            {
                CommandConsoleAppendLine(eventString);
            }
        }

        /// <summary>
        /// Prints each line of the enhanced event log.
        /// </summary>
        private void GetEnhancedEventLog_Click(object sender, EventArgs e)
        {
            List<string> eventStringList = Scanner.GetEnhancedEventLog();

            foreach (string eventString in eventStringList)
            {
                CommandConsoleAppendLine(eventString);
            }
        }
    }


}
