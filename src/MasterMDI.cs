/*
 * Main MDI parent window that owns the single current scanner connection and keeps the menus, the
 * status bar and the QuickManager child in step with it. The constructor registers the instance as
 * the static singleton, loads timeouts from stored settings and sets menu visibility from the
 * advanced-user and debug flags. Load then creates the QuickManager, which must exist before the
 * Scanner setter or UpdateConnectionStatus run, because both call into it. Menu actions create,
 * reset, dispose or replace the scanner through the Scanner setter, which disposes the old object
 * on null and rebuilds the menu state. Other code reads the static timeout getters, and posts
 * status text through PostMessage, which is marshalled onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
using Scanalyzer.DialogBoxes;
using System.Diagnostics;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Scanalyzer.Application_Forms;


namespace Scanalyzer
{
    /// <summary>
    /// Signature of PostStatusMessage, so it can be wrapped in the Resend field and re-posted to
    /// the UI thread with BeginInvoke.
    /// </summary>
    public delegate void ResendMessage(String message);


    public partial class MasterMDI : Form
	{
        /// <summary>
        /// Raised around the DisconnectAndReset calls in this form; _connectToScanner lowers it
        /// again afterwards, but the form-closing path leaves it set.
        /// </summary>
        public bool disconnectAndResetClicked;
        /// <summary>
        /// Read only by the closing handler: when true, that handler does not close the command
        /// console itself.
        /// </summary>
        public bool resetIssuedFromCommandConsole;

		/// <summary>
		/// True only while reConnetToScanner's call to _connectToScanner runs.
		/// </summary>
		private bool reconnectCalled;
		/// <summary>
		/// Flipped at the start of every _connectToScanner call, so it alternates: first call true,
		/// second false, and so on. IncreaseTimeout runs only when it ends up true.
		/// </summary>
		private bool toggleSatusOfConnectDisconnectButton;

		// timeouts for the program in general

        public static bool ScannerInOffLineMode = false;
        /// <summary>
        /// The latest constructed MasterMDI. It stays null until the constructor runs, so
        /// PostMessage does nothing before then.
        /// </summary>
        private static MasterMDI _Singleton = null;
        /// <summary>
        /// Defaults in milliseconds, as the Sleep in reConnetToScanner shows. LoadTimeouts
        /// overwrites all of them except _OlderModelAdder from stored settings, and the static int
        /// properties below expose them.
        /// </summary>
        private static uint _ConnectToScannerTimeout = 20000;
		private static uint _LockTimeout = 1000;
		private static uint _InterMessageDelay = 125;
		private static uint _SendRecieveTimeout = 5000;
		private static uint _ResetScannerTimeout = 15000;
		private static uint _EnterBootloaderDelay = 15000;
		private static uint _FirmwareUpdateTimeout = 60000;
		private static uint _ConnectResponseTimeout = 250;
		/// <summary>
		/// Not loaded from settings; IncreaseTimeout adds it to the firmware update timeout at most
		/// once.
		/// </summary>
		private static uint _OlderModelAdder = 20000;
		private static uint _ReclaimSectorsTimeout = 120000;

		private bool useBoteroTagAccessMapping;
		/// <summary>
		/// Backs CurrentScannerNotCommunicating. While it is true, the feature key menu drops the
		/// scanner instead of opening the feature key window.
		/// </summary>
		private bool nonCommunicatingScanner;

        // file manager, used to load, manage, and unload CEZ files.
        private Logger Log;
        /// <summary>
        /// Created in the constructor and set to null in the closing handler's reset path.
        /// </summary>
        private CEZFileManager _FileManager;
        /// <summary>
        /// Holds PostStatusMessage, so a call from a worker thread can queue the same message onto
        /// the UI thread.
        /// </summary>
        private ResendMessage Resend;

        /// <summary>
        /// The one current scanner. Writes through the Scanner property also dispose the old object
        /// and update the menus; the direct field writes in the closing and bootloader-recovery
        /// handlers skip both.
        /// </summary>
        private ScannerAbstraction _Scanner;
        /// <summary>
        /// Created in MasterMDI_Load; null until then.
        /// </summary>
        private QuickManager QM;
        private ChangeCurrentInterface cciHandle;
        /// <summary>
        /// Last command console shown from the menu. Closing paths use it only after a null check.
        /// </summary>
        private CommandConsole ccHandle;
        /// <summary>
        /// Keeps IncreaseTimeout from adding _OlderModelAdder more than once per process.
        /// </summary>
        private bool addOnlyOnce;
        /// <summary>
        /// Top-left corner, where child windows are placed.
        /// </summary>
        private System.Drawing.Point DefaultPoint = new Point(0, 0);
        /// <summary>
        /// Set to every ConfigManager created by the menu handler, even one that is then not shown.
        /// </summary>
        private Scanalyzer.Application_Forms.ConfigManager cmHandle;
        /// <summary>
        /// Replaced by a new FeatureKey on each feature key menu click; the earlier instance is not
        /// closed here.
        /// </summary>
        private FeatureKey FW_Handle = new FeatureKey();
		
        
        public const int NUM_MESSAGES = 1000; // maximum number of messages stored for the comm port viewer.
        /// <summary>
        /// Buffer of NUM_MESSAGES entries, handed out by GetAutoBuffer so other code can share it.
        /// </summary>
        private AutoBuffer portMessages = new AutoBuffer(NUM_MESSAGES);

        #region scanner management

        /// <summary>
        /// Toggles, rather than sets, the whole form's Enabled state. Every call must therefore be
        /// paired with a second one, or the form stays disabled. A call from a worker thread is
        /// queued with BeginInvoke and takes effect later.
        /// </summary>
        public void lockUnlock()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(lockUnlock));
                return;
            }

            // Refresh repaints at once, so the enabled or greyed state shows without waiting for
            // the next paint.
            this.Enabled = !this.Enabled;
            this.Refresh();

        }

        /// <summary>
        /// Thread-aware way to unlock the menu; LockTheMainFileMenuStrip touches the control
        /// directly.
        /// </summary>
        public void unlockMasterMDIToolStrip()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(unlockMasterMDIToolStrip));
                return;
            }

            mainScanalyzerMenuStrip.Enabled = true;
        }

        public bool UseBoteroTagAccessMapping
        {
            get { return useBoteroTagAccessMapping; }
            set { useBoteroTagAccessMapping = value; }
        }

        public bool CurrentScannerNotCommunicating
        {
            get { return nonCommunicatingScanner; }
            set { nonCommunicatingScanner = value; }
        }

        /// <summary>
        /// Waits RestartScannerTimeout milliseconds (15000 unless stored settings change it) so the
        /// scanner can restart, then connects again. A worker-thread caller returns at once, and
        /// the wait then runs on the UI thread.
        /// </summary>
        public void reConnetToScanner()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(reConnetToScanner));
                return;
            }

            System.Threading.Thread.Sleep(RestartScannerTimeout);

            // With this flag set, _connectToScanner creates a new scanner even when Scanner is
            // still non-null, instead of asking whether to reset. It is cleared afterwards, so a
            // later Disconnect disconnects.
            reconnectCalled = true;
            _connectToScanner();
            reconnectCalled = false;
        }

        /// <summary>
        /// Marshals DisconnectAndReset onto the UI thread for callers on other threads.
        /// </summary>
        public void disconnectAndResetScanner()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(disconnectAndResetScanner));
                return;
            }

            DisconnectAndReset();
        }

        public bool GetSetToggleStatusofConnectDisconnectButton
        {
            get { return toggleSatusOfConnectDisconnectButton; }
            set { toggleSatusOfConnectDisconnectButton = value; }
        }

        /// <summary>
        /// Marshals DisconnectWithoutReset onto the UI thread for callers on other threads.
        /// </summary>
        public void disConnectWithoutResetOfScanner()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(disConnectWithoutResetOfScanner));
                return;
            }
            DisconnectWithoutReset();
        }

        /// <summary>
        /// From a worker thread this queues InitializeComponent on the UI thread. On the UI thread
        /// it returns without doing anything.
        /// </summary>
        public void reInitializeMasterMDI()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(InitializeComponent));
                return;
            }
        }

        #endregion

        #region Linsting Defaults

        /// <summary>
        /// true disables the main menu and false enables it again. There is no marshalling, so
        /// callers must already be on the UI thread.
        /// </summary>
        public void LockTheMainFileMenuStrip(bool lockedState)
        {
            mainScanalyzerMenuStrip.Enabled = !lockedState;
        }

        /// <summary>
        /// Re-posts through the static singleton, so the menu items changed are those of
        /// GetMasterMDI.
        /// </summary>
        public void UnLockFileMenuDisconnect_ManageFeatureKeyButtons()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => GetMasterMDI.UnLockFileMenuDisconnect_ManageFeatureKeyButtons()));
                return;
            }

            connectToScannerToolStripMenuItem.Enabled = true;
            manageFeatureKeyToolStripMenuItem.Enabled = true;
        }

        #endregion

        /// <summary>
        /// The order matters: InitializeComponent must run before any menu item or label is
        /// touched. _Singleton is set before LoadTimeouts, so code reached from there can already
        /// find this form.
        /// </summary>
        public MasterMDI()
		{
			Log = new Logger("Master MDI");

            ScanalyzerConfiguration sc = new ScanalyzerConfiguration();
            String hashKeyLastStored = sc.GetCurrentRegistrySecurityKeyValue();

            // The stored-key check only writes a log line: startup carries on whatever the result.
            bool constainsNoValueInRegistryForRegistryKeyStoredLoc = SecurityHandler.IsValidKey();

            if (!String.IsNullOrEmpty(hashKeyLastStored) && !constainsNoValueInRegistryForRegistryKeyStoredLoc)
            {
                Log.Log("User attempted to use a key value that is not valid.");
            }

            InitializeComponent();
            this.BringToFront();
            // Double-buffered user painting, which reduces flicker while the form redraws.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			
            CurrentScannerNotCommunicating = false;

			FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            
            Resend = new ResendMessage(PostStatusMessage);


            this.Text = String.Format(" {0}", ver.ProductName);
            toolStripStatusLabel2.Text = String.Format("© {0} Velrara S.p.A. and/or its affiliates -  All rights reserved.", DateTime.Now.Year);
            _Singleton = this;
            _FileManager = new CEZFileManager();
            
            Log.Log("{0} Version: {1}", this.Text, ver.ProductVersion);

			RegistryPrinter rp = new RegistryPrinter();
			rp.PrintRegistry();

			Log.Log("Master MDI Loaded.");

			// Must run before any connect, because the connect, reset and firmware paths read
			// these timeouts.
			LoadTimeouts();

            bool debugMode = DebugModeHandler.getDebugMode();
            // Starts hidden; only the advanced-user-and-debug check below shows it again.
            debugLoggingToolStripMenuItem.Visible = false;

            if (!AdvancedUser)
            {
                recoverBootloaderScannerToolStripMenuItem.Visible = false;
                debugLoggingToolStripMenuItem.Visible = false;
            }


            if (AdvancedUser)
            {
                ConfigurationManagerToolStripMenuItem.Visible = true;
            }

			// Non-short-circuit &, so both sides are evaluated. AdvancedUser opens the settings
			// store on each read, so the constructor opens it three times.
			if (AdvancedUser & debugMode)
			{
				debugLoggingToolStripMenuItem.Visible = true;
			}

            // The port and log viewers appear only for a user with secure status while debug mode
            // is on.
            bool enableViewerMenu = SecurityHandler.userHasSecureStatus && debugMode;
            portCommsViewerToolStripMenuItem.Visible = enableViewerMenu;
            logViewerToolStripMenuItem.Visible = enableViewerMenu;
        }

        /// <summary>
        /// Write-only. It sets Enabled on the command console item directly, so it must be called
        /// on the UI thread.
        /// </summary>
        public bool SetMDICommandConsoleEnabled
        {
            set
            {
                commandConsoleToolStripMenuItem.Enabled = value;
            }
        }

        public static MasterMDI GetMasterMDI
        {
            get { return _Singleton; }
        }

        /// <summary>
        /// Not cached: each get opens a DataSaver and reads "AdvancedUser" with a default of false,
        /// and each set writes the value straight back.
        /// </summary>
        public static bool AdvancedUser
        {
            get
            {
                bool rc = false;
                using (DataSaver p = new DataSaver())
                {
                    rc = p.SetOrGetBool("AdvancedUser", false);
                }
                return rc;                
            }
            set
            {
                using (DataSaver p = new DataSaver())
                {
                    p.SetBool("AdvancedUser", value);
                }
            }
        }

        /// <summary>
        /// Close raises FormClosing, where the user may still cancel the exit.
        /// </summary>
        public void ExitToolsStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Log("Exit Tool Strip Event");
            this.Close();
        }

        public CEZFileManager FileManager
        {
            get { return _FileManager; }
        }

        /// <summary>
        /// The one place that ties the scanner's lifetime to the menus. Setting null disposes the
        /// old scanner. Replacing one scanner with another does not dispose the old one. Both
        /// branches finish by calling QM.UpdateConnectionStatus, so QM must already exist.
        /// </summary>
        public ScannerAbstraction Scanner
        {
            get
            {
                return _Scanner;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    // Invoke rather than BeginInvoke, so a worker-thread caller sees the new value
                    // once the setter returns.
                    this.Invoke(new MethodInvoker(() => { Scanner = value; }));
                    return;
                }

                if (value == null && _Scanner != null)
                {
                    _Scanner.Dispose();
                }
                _Scanner = value;

                if (_Scanner == null)
                {
                    // Null means disconnected. The menu goes back to its offline set, and
                    // bootloader recovery and port selection become available again.
                    PostMessage("Disconnected");
                    connectToScannerToolStripMenuItem.Text = "Connect To &Scanner";
                    ConfigurationManagerToolStripMenuItem.Visible = false;
                    changeInterfaceToolStripMenuItem.Visible = false;
                    commandConsoleToolStripMenuItem.Visible = false;
                    updateScannerToolStripMenuItem.Visible = false;
                    manageFeatureKeyToolStripMenuItem.Visible = false;
                    recoverBootloaderScannerToolStripMenuItem.Enabled = true;
                    exitToolStripMenuItem.Visible = true;
                    setComPortToolStripMenuItem.Enabled = true;

                }
                else
                {
                    connectToScannerToolStripMenuItem.Text = "&Disconnect";
                    recoverBootloaderScannerToolStripMenuItem.Enabled = false;
                    ConfigurationManagerToolStripMenuItem.Visible = true;
                    changeInterfaceToolStripMenuItem.Visible = true;
                    // A scanner object can exist without a live link. The console, the firmware
                    // update and the port lock are offered only while IsConnected is true.
                    if (_Scanner.IsConnected)
                    {
                        commandConsoleToolStripMenuItem.Visible = true;
                        updateScannerToolStripMenuItem.Visible = true;
                        setComPortToolStripMenuItem.Enabled = false;

                        BasicFRSScanner s = _Scanner as BasicFRSScanner;
                        // Feature keys appear only for a BasicFRSScanner that reports having them.
                        // A user without secure status sees the item renamed to "View Feature
                        // &Key(s)", and its Enabled state is left as it was.
                        if (s != null && s.HasFeatureKeys())
                        {
                            manageFeatureKeyToolStripMenuItem.Visible = true;

                            if (SecurityHandler.userHasSecureStatus == true)
                            {
                                manageFeatureKeyToolStripMenuItem.Enabled = true;
                            }
                            else
                            {
                                manageFeatureKeyToolStripMenuItem.Text = "View Feature &Key(s)";
                            }

                        }
                    }
                    else
                    {
                        commandConsoleToolStripMenuItem.Visible = false;
                        updateScannerToolStripMenuItem.Visible = false;
                        setComPortToolStripMenuItem.Enabled = true;
                    }

                    exitToolStripMenuItem.Visible = true;
                }
                QM.UpdateConnectionStatus();
            }
        }

        /// <summary>
        /// Asks about a reset only when a connected scanner exists; otherwise the form closes with
        /// no prompt. Closing the message box without choosing returns Cancel, which keeps the form
        /// open.
        /// </summary>
        private void MasterMDI_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.Log("MasterMDI form closing event occurred.");

            if (_Scanner != null && _Scanner.IsConnected)
            {
                DialogResult res;
                res = MessageBox.Show("Would you like to reset the Scanner?", "Would you like to reset the Scanner?",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);

                if (DialogResult.Yes == res)
                {
                    LockTheMainFileMenuStrip(true);
                    QM.LockTheQuickManagerButtonPanel();

                    if (ccHandle != null && !resetIssuedFromCommandConsole && ccHandle.getCCWindow_State == true)                      
                    {// close the command console if it is open.
                        ccHandle.Close();
                    }

                    disconnectAndResetClicked = true;
                    // DisconnectAndReset already clears the scanner through the setter, which also
                    // posts a status message and updates the QuickManager.
                    DisconnectAndReset();


                    _Scanner = null;
                    _FileManager = null;
                    disconnectAndResetClicked = true;

                    Log.Log("Scanner reset and finished closing...");

                    LockTheMainFileMenuStrip(false);
                    QM.UnLockTheQuickManagerButtonPanel();
                }
                else if (DialogResult.No == res)
                {
                    if (ccHandle != null && !resetIssuedFromCommandConsole && ccHandle.getCCWindow_State == true)      
                    {// close the command console if it is open.
                        ccHandle.Close();
                    }

                    if (cmHandle != null && cmHandle.getCMWindow_State() == true)
                    {
                        cmHandle.Close();
                    }

                    // Disposes directly and nulls the field without the setter, so the menus and
                    // QuickManager are not updated while the form closes.
                    _Scanner.Dispose();
                    _Scanner = null;
                   
                    Log.Log("Scanner not reset and finished closing...");
                }

                else if (DialogResult.Cancel == res)
                {
                    // Setting Cancel keeps the application open with the scanner still connected.
                    e.Cancel = true;            
                    Log.Log("Nothing done, close action canceled.");
                }
            }
        }

        private void debugLoggingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Log("Create logging console...");
            // Not made an MDI child, so it floats outside the main window; it is moved to the
            // top-left after being shown.
            LoggingConsole l = new LoggingConsole();
            l.Show();
            l.Activate();
            l.Location = DefaultPoint;
        }

        private void MasterMDI_Load(object sender, EventArgs e)
        {
            // Centres the form in the primary screen's working area. Example: a 1920x1040 area at
            // (0,0) and an 800x600 form give (560, 220).
            this.Location = new System.Drawing.Point((Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2 +
                                                      Screen.PrimaryScreen.WorkingArea.X,
                                          (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2 +
                                                      Screen.PrimaryScreen.WorkingArea.Y);

            Log.Log("Loading Master MDI form.");

            Log.Log("Create Quick Manager...");
            // QuickManager has to exist before UpdateConnectionStatus or the Scanner setter run,
            // since both call it.
            QM = new QuickManager();
            QM.MdiParent = this;
            QM.Show();
            QM.Activate();
            QM.Location = DefaultPoint;

            UpdateConnectionStatus();
        }

        public QuickManager GetQuickManagerHandle()
        {
            return QM;
        }

        public void connectToScannerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _connectToScanner();
        }

        /// <summary>
        /// The same entry point serves as both connect and disconnect. With no scanner, or during a
        /// reconnect, it creates one. Otherwise it offers Yes to disconnect and reset, No to
        /// disconnect only, or Cancel to do nothing. The toggle flag is flipped even when the user
        /// cancels.
        /// </summary>
        private void _connectToScanner()
        {
            GetSetToggleStatusofConnectDisconnectButton = !GetSetToggleStatusofConnectDisconnectButton;
            // Clears what the logging singleton holds before each attempt.
            LoggingSingletonRegister.GetLoggingSingletonRegister().Clear();
            Log.Log("Connect and try to load a scanner.");

			// Sets activateDeactivatePushActiveToScannerButton on a configuration window that is
			// currently open.
			if (GetConfigManager != null && GetConfigManager.getCMWindow_State() == true)
			{
				GetConfigManager.activateDeactivatePushActiveToScannerButton = true;
			}

            if ((Scanner == null) || reconnectCalled)
            {
                Log.Log("Attempting to attach to scanner...");
                // A scanner still held on reconnect is released first, so its port can open again.
                if (Scanner != null)
                {
                    Scanner = null;
                }
                // The factory gets ConnectToScannerimeout (20000 ms by default). If it returns
                // null, the setter shows the disconnected state and the not-communicating flag is
                // left unchanged.
                Scanner = StaticFactory.CreateScanner(ConnectToScannerimeout, false);

                if (Scanner != null)
                    CurrentScannerNotCommunicating = false;
			}
            else
            {
                DialogResult res;
                res = MessageBox.Show("Would you like to reset the Scanner?", "Would you like to reset the Scanner?",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);

                if (DialogResult.Yes == res)
                {
                    LockTheMainFileMenuStrip(true);
                    QM.LockTheQuickManagerButtonPanel();

                    // Open windows are closed before the reset, and any exception while closing is
                    // ignored so it cannot stop the reset.
                    if (ccHandle != null)
                    {// close the command console if it is open.
                        try
                        {
                            MasterMDI.GetMasterMDI.CloseCommandConsoleWindow();
                        }
                        catch
                        {
                            //do nothing
                        }
                    }

                    if (cmHandle != null)
                    {
                        try
                        {
                            cmHandle.Close();
                        }
                        catch
                        {
                            //do nothing
                        }
                    }

                    // The flag is up only for the length of the reset.
                    disconnectAndResetClicked = true;
                    DisconnectAndReset();
                    disconnectAndResetClicked = false;
                    LockTheMainFileMenuStrip(false);
                    QM.UnLockTheQuickManagerButtonPanel();

                }
                else if (DialogResult.No == res)
                {
                    if (ccHandle != null && ccHandle.getCCWindow_State == true)
                    {// close the command console if it is open.
                        ccHandle.Close();
                    }

                    if (cmHandle != null && cmHandle.getCMWindow_State() == true)
                    {
                        cmHandle.Close();
                    }


                    // Disposes, then clears through the setter, which also updates the menus and
                    // the QuickManager.
                    Scanner.Dispose();
                    Scanner = null;
                }
            }
            this.Focus();
            this.Activate();
            // Example: the first click leaves the flag true and IncreaseTimeout runs after the
            // connect; the next click leaves it false and skips it.
            if (GetSetToggleStatusofConnectDisconnectButton == true)
            {
                IncreaseTimeout();
            }

        }

        /// <summary>
        /// Resets the scanner as it disconnects; the setter then disposes it and rebuilds the
        /// menus.
        /// </summary>
        private void DisconnectAndReset()
        {
            Log.Log("Perform a scanner disconnect, and also reset the scanner.");
            if (Scanner != null)
            {
                Scanner.DoDisconnect(true);
                Scanner = null;
            }
        }

        /// <summary>
        /// Disconnects but leaves the scanner running, then disposes it and clears it through the
        /// setter.
        /// </summary>
        private void DisconnectWithoutReset()
        {
            Log.Log("Perform a scanner disconnect, but do not reset the scanner.");
            if (Scanner != null)
            {
                Scanner.DoDisconnect(false);
                Scanner.Dispose();
                Scanner = null;
            }
        }

        /// <summary>
        /// Modal dialog. On OK it asks the scanner to switch interface and warns if the scanner
        /// refuses. Any exception from the dialog or the scanner call is swallowed, and the status
        /// is refreshed either way.
        /// </summary>
        public void changeInterfaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeCurrentInterface c = new ChangeCurrentInterface();
            cciHandle = c;
            c.Location = DefaultPoint;
            Log.Log("Open the Change interface Window.");

            try
            {
                if (c.ShowDialog() == DialogResult.OK)
                {
                    if (!Scanner.SetCurrentInterface(c.ChangeToInterface))
                    {
                        MessageBox.Show("The scanner did not change its interface.", "Interface Not Changed.",
                            MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                    }
                }
                
            }
            catch { }
            UpdateConnectionStatus();
        }

        /// <summary>
        /// A new console is built first, and its getCCWindow_State decides what happens. False
        /// shows it and stores it in ccHandle. True shows a warning, and ccHandle keeps the earlier
        /// console.
        /// </summary>
        public void commandConsoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Log("Open the Command Console Window.");
            CommandConsole cc = new CommandConsole();
            bool state = cc.getCCWindow_State;

            if (state == false)
            {
                ccHandle = cc;
                ccHandle.Show();
                ccHandle.Activate();
                ccHandle.Location = DefaultPoint;
                ccHandle.SendToBack();
                ccHandle.BringToFront();
            }
            else if (state == true)
            {
                MessageBox.Show("You can only open one Command Console window at a time!",
                    "Window Warning.", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            }
        }

        /// <summary>
        /// Closes the console held in ccHandle only while CommandConsole.CC_WindowIsOpen is set.
        /// ccHandle is used without a null check, so it must refer to that console.
        /// </summary>
        public void CloseCommandConsoleWindow()
        {

            if (CommandConsole.CC_WindowIsOpen) // Make sure original command console "CC" window is showing...
            {
                if (this.InvokeRequired)
                {
                    ccHandle.Close();
                }
                else
                {
                    ccHandle.Close();
                }
            }
        }

        public CommandConsole GetCommandConsole
        {
            get { return ccHandle; }
        }

        /// <summary>
        /// Needs QM to exist. It also posts "Not Connected." when no scanner is held.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            Log.Log("Update the quick manager display window.");
         QM.UpdateConnectionStatus();

            if (Scanner == null)
            {
                PostMessage("Not Connected.");
            }
        }

        /// <summary>
        /// Closes every MDI child except the QuickManager.
        /// </summary>
        private void CloseAllWindows()
        {
            Log.Log("Closing all windows.");
            foreach (Form child in this.MdiChildren)
            {
                if (child != QM)
                {
                    child.Close();
                }
            }
        }

        /// <summary>
        /// Scanner must be non-null; the menu item is visible only while a scanner is connected. On
        /// a failed update it logs, waits 5 seconds and refreshes the status. On success it only
        /// logs.
        /// </summary>
        public void updateScannerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Log("Update the Scanner Firmware / Configuration.");
            if (Scanner.GetFirmwareDownloader(false).DoFirmwareUpdateDialog(false) == true)
            {
                if (PortHandler.firmwareUpdateSuccessStatus)
                {
                    Log.Log("FirmwareDownloader updated correctly.");
                    Log.Log("Shutting scanner down.");
                }
                else
                {
                    Log.Error("FirmwareDownloader did NOT update Correctly.");
                    System.Threading.Thread.Sleep(5000);
                    UpdateConnectionStatus();
                }
            }
        }

        /// <summary>
        /// Refuses if any MDI child is already a ConfigManager. With no scanner, the user may work
        /// off-line: the connect controls are disabled, an empty scanner is installed through the
        /// setter and an interface is chosen for it. Declining that prompt leaves without opening
        /// anything.
        /// </summary>
        public void manageConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
			foreach (Form child in this.MdiChildren)
			{
				if (child.GetType() == typeof(ConfigManager))
				{
					MessageBox.Show("Configuration Manager Already Loaded.",
					"Configuration Manager Already Loaded.", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
					return;
				}
			}

			Log.Log("Create Config Manager...");
			if (Scanner == null) // If not connected to scanner, let user enter config manager offline.
			{
				if (MessageBox.Show("Manage Scanner Configuration In Off-line Mode?", "No Scanner Detected", MessageBoxButtons.YesNo,
					MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign) == DialogResult.Yes)
				{
					ScannerInOffLineMode = true;
					QM.ChangeConnectDisconnectButtonEnabledState(false);
					GetMasterMDI.connectToScannerToolStripMenuItem.Enabled = false;
					GetMasterMDI.manageFeatureKeyToolStripMenuItem.Enabled = false;

					// Goes through the setter, so the menus switch to their "scanner present"
					// state even though nothing is connected.
					Scanner = StaticFactory.CreateEmptyScanner();

					ChangeCurrentInterface i = new ChangeCurrentInterface();
					i.Location = DefaultPoint;
					// Called before ShowDialog, on the dialog used only for off-line mode.
					i.DisableNoSelection();
					Log.Log("Open the Change interface Window.");

					if (i.ShowDialog() == DialogResult.OK)
					{
						Scanner.SetCurrentInterface(i.ChangeToInterface);
					}

					MessageBox.Show("Scanalyzer is now in off-line mode.  To leave the mode, close the Configuration Manager window.", "Now in Off-Line Mode!",
								 MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
				}
				else
					return;
			}

			// cmHandle points at the new window even when the state check below stops it from
			// being shown.
			ConfigManager cm = new ConfigManager();
			cmHandle = cm;
			bool state = cm.getCMWindow_State();

			if (state == false)
			{
				cm.Location = DefaultPoint;
				cm.Show();
				cm.Activate();
			}
			else if (state == true)
			{
				MessageBox.Show("You can only open one Configuration window at a time!",
				"Window Warning!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
			}

			// Hidden after every path that reaches this point, whether or not a window was opened.
			commandConsoleToolStripMenuItem.Visible = false;
		}

		public ConfigManager GetConfigManager
		{
			get
			{
				return cmHandle;
			}
		}

        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Log("Open the Scanalyzer Settings and Configuration Window.");

            ScanalyzerConfiguration sc = new ScanalyzerConfiguration();
            sc.Location = DefaultPoint;
            // Modal, so the menu handler returns only after the settings window closes.
            sc.ShowDialog();
        }

        #region setup timeouts for this class

        /// <summary>
        /// Each key is read with the current value as its default, so a key that is missing from
        /// the store keeps its default. The stored key "RestartScannerTimeout" feeds
        /// _ResetScannerTimeout.
        /// </summary>
        public void LoadTimeouts()
        {
            Log.Log("Loading System Timeouts");
            using (DataSaver d = new DataSaver())
            {
                _LockTimeout = (uint)d.GetInt("LockTimeout", (int)_LockTimeout);
                _InterMessageDelay = (uint)d.GetInt("InterMessageDelay", (int)_InterMessageDelay);
                _SendRecieveTimeout = (uint)d.GetInt("SendRecieveTimeout", (int)_SendRecieveTimeout);
                _ResetScannerTimeout = (uint)d.GetInt("RestartScannerTimeout", (int)_ResetScannerTimeout);
                _EnterBootloaderDelay = (uint)d.GetInt("EnterBootloaderDelay", (int)_EnterBootloaderDelay);
                _FirmwareUpdateTimeout = (uint)d.GetInt("FirmwareUpdateTimeout", (int)_FirmwareUpdateTimeout);
                _ConnectResponseTimeout = (uint)d.GetInt("ConnectResponseTimeout", (int)_ConnectResponseTimeout);
                _ConnectToScannerTimeout = (uint)d.GetInt("ConnectToScannerTimeout", (int)_ConnectToScannerTimeout);
                _ReclaimSectorsTimeout = (uint)d.GetInt("ReclaimSectorsTimeout", (int)_ReclaimSectorsTimeout);
            }

        }

        /// <summary>
        /// The first flag adds _OlderModelAdder once per process, for example 60000 to 80000. The
        /// second flag, checked on every call, sets any value below 900000 to 90000. So with both
        /// flags true the result is 90000, and a stored value of 950000 is left alone.
        /// </summary>
        public void IncreaseTimeout()
        {
            if (ScannerInformation.IsActiveScannerTesseraOr9800 && !addOnlyOnce)
            {
                _FirmwareUpdateTimeout += _OlderModelAdder;
                addOnlyOnce = true;
                Log.Log(" Added " + _OlderModelAdder + " mls to the reset scanner timeout for a total of " + _ResetScannerTimeout + " mls");
            }

            if (ScannerInformation.IsActiveScannerBotero_1500i && _FirmwareUpdateTimeout < 900000) //if we are working with Botero then timeout 90 secs.
            {
                _FirmwareUpdateTimeout = 90000;
                Log.Log(" Changed firmware update time out value for Botero to 90,000 mls.");
            }
        }

        /// <summary>
        /// The static getters return the stored unsigned values as int for callers.
        /// </summary>
        public static int LockTimeout
        {
            get { return (int)_LockTimeout; }
        }

        public static int SendRecieveTimeout
        {
            get { return (int)_SendRecieveTimeout; }
        }

        public static int ConnectToScannerimeout
        {
            get { return (int)_ConnectToScannerTimeout; }
        }

        public static int RestartScannerTimeout
        {
            get { return (int)_ResetScannerTimeout; }
        }

        public static int InterMessageDelay
        {
            get { return (int)_InterMessageDelay; }
        }

        public static int ConnectResponseTimeout
        {
            get { return (int)_ConnectResponseTimeout; }
        }

        public static int EnterBootloaderDelay
        {
            get { return (int)_EnterBootloaderDelay; }
        }

        public static int FirmwareUpdateTimeout
        {
            get { return (int)_FirmwareUpdateTimeout; }
        }

        public static int ReclaimSectorsTimeout
        {
            get { return (int)_ReclaimSectorsTimeout; }
        }

        #endregion

        private void setComPortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ComPortDialog d = new ComPortDialog();
            d.ShowDialog();

            // The status bar shows the port, so it is refreshed after the dialog closes.
            UpdateConnectionStatus();
        }

        /// <summary>
        /// Same pattern as the other viewers: a new window is built and its state getter decides.
        /// Only the shown window has its state set to true.
        /// </summary>
        private void logViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Event("Opening log viewer window.");

            LogViewerWindow logViewerWindow = new LogViewerWindow();
            bool isOpen = logViewerWindow.getLogViewerLogWindow_State();

            if (isOpen == false)
            {
                logViewerWindow.Show();
                logViewerWindow.SendToBack();
                logViewerWindow.BringToFront();
                logViewerWindow.setLogViewerLogWindow_State(true);
            }
            else if (isOpen == true)
            {
                MessageBox.Show("You can only open one log viewer window at a time!",
                "Window Warning!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            }

            Log.Log("Create Port Comms Viewer window...");
            
        }
    
        /// <summary>
        /// Logging is unloaded for the length of the report and loaded again afterwards. There is
        /// no try/finally, so an exception from SendErrorReport skips the reload.
        /// </summary>
        private void sendErrorReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Log.Event("Sending Scanalyzer Event Report");
            LoggingSingletonRegister.Unload();
            Program.SendErrorReport();
            LoggingSingletonRegister.Load();
            Log.Event("Finished Sending Scanalyzer Event Report.");
        }

        /// <summary>
        /// After the user power-cycles the scanner, it connects in bootloader mode with
        /// RestartScannerTimeout and runs the firmware dialog. The field is written directly, so
        /// the menus do not change during recovery. The closing setter call disposes the scanner
        /// and restores the offline menus.
        /// </summary>
        private void recoverBootloaderScannerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Please Reset the Scanner and Press OK.", "Power Cycle the Scanner and Press OK.",
                MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            Log.Log("Try to Recover Bootloader Mode Scanner.");
            _Scanner = StaticFactory.CreateScanner(RestartScannerTimeout, true);
            if (_Scanner != null)
            {
                Scanner.GetFirmwareDownloader(true).DoFirmwareUpdateDialog(true);
                Scanner = null;
            }
        }

        public FeatureKey getFeatureKeyHandle
        {
            get { return FW_Handle; }
        }

        /// <summary>
        /// Uses the scanner type from the last identification. If the scanner is flagged as not
        /// communicating, it warns, drops the scanner through the setter and refreshes the status
        /// instead.
        /// </summary>
        private void manageFeatureKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!CurrentScannerNotCommunicating)
            {
                Log.Log("Opened Feature Key window");
                FW_Handle = new FeatureKey(ScannerIdentifier.LastScannerInformation.ScannerType);
                FW_Handle.Show();
                FW_Handle.FeatureKeyWindowState = true;
                FW_Handle.SendToBack();
                FW_Handle.BringToFront();
            }
            else
            {
                MessageBox.Show("Scanner not communicating!  Could not continue. The feature key window was closed.",
                     "Can not continue with current action.", MessageBoxButtons.OK, MessageBoxIcon.None,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                Scanner = null;
                UpdateConnectionStatus();
            }
        }

        #region Status messages
        /// <summary>
        /// Null messages are ignored. Off the UI thread, the message is queued again through
        /// Resend. On the UI thread it is shown with the current port, for example "Using Com Port:
        /// COM3  -&gt;  Disconnected" when ComNumber is "COM3".
        /// </summary>
        public void PostStatusMessage(string message)
        {
            if (message != null)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(Resend, new object[] { message });
                    return;
                }
                ComPortDialog data = new ComPortDialog();
                toolStripStatusLabel1.Text = String.Format("Using Com Port: {0}  ->  {1}", data.ComNumber, message);
            }
        }

        /// <summary>
        /// Ctrl+P, only while no scanner is held, moves the saved port to the next entry of
        /// ValidComPorts and wraps around. Example: with [COM1, COM3, COM4] and COM4 current, the
        /// index goes 2 to 0 and COM1 is chosen. A port not in the list gives -1 to 0, the first
        /// entry. With an empty list the port is unchanged, but the status is still refreshed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (Scanner == null && keyData == (Keys.P | Keys.Control))
            {
                ComPortDialog data = new ComPortDialog();
                string current = data.ComNumber;
                List<String> valid = ComPortDialog.ValidComPorts;
                if (valid.Count > 0)
                {
                    int index = valid.IndexOf(current);
                    index = (index + 1) % valid.Count;
                    current = valid[index];
                    data.ComNumber = current;
                }
                UpdateConnectionStatus();

                // Returning true consumes the key, so Ctrl+P never reaches child windows while the
                // form is disconnected.
                return true; // signal that we've processed this key
            }

            return base.ProcessCmdKey(ref msg, keyData);

        }

        /// <summary>
        /// Static entry point for any code: it goes through the singleton and does nothing before
        /// the form has been constructed.
        /// </summary>
        public static void PostMessage(string message)
        {
            MasterMDI master = GetMasterMDI;
            if (master != null)
            {
                master.PostStatusMessage(message);
            }
        }
        #endregion

        public void uLEScriptEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the editor modally.
            ULEScriptEditor script = new ULEScriptEditor();
            script.ShowDialog();
        }

        private void versionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            DataSaver settings = new DataSaver("FileBase");
            string CEZ_File = settings.GetString("CEZ", "");
            settings.Dispose();

            StringBuilder data = new StringBuilder();
            data.Append("Database Version: ");
            string date = "";
            if (File.Exists(CEZ_File))
            {
                FileInfo f = new FileInfo(CEZ_File);
                data.Append(f.Length.ToString());
            }
            else
            {
                data.Append("Not found.");
            }



            MessageBox.Show("Version: " + ver.ProductVersion +
                            date + "\n" +
                            data.ToString() + "\n" +
                            ver.LegalCopyright.Replace("yyyy", DateTime.Now.Year.ToString()),
                            "About Scanalyzer", MessageBoxButtons.OK, MessageBoxIcon.None,
                            MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            Logger l = new Logger(this);
            l.Log("Version window displayed.");
        }

        /// <summary>
        /// Builds a new viewer and asks it whether one is already open; it is shown only when the
        /// answer is false, and otherwise a warning appears.
        /// </summary>
        private void portCommsViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PortManagerLogWindow window = new PortManagerLogWindow();
            bool isOpen = window.getPortManagerLogWindow_State();

            if (isOpen == false)
            {
                window.Show();
                window.SendToBack();
                window.BringToFront();
            }
            else if (isOpen == true)
            {
                MessageBox.Show("You can only open one coms port communications viewer window at a time!",
                "Window Warning!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
            }

            Log.Log("Create Port Comms Viewer window...");
        }

        /// <summary>
        /// Returns the same buffer instance every time, so all callers share one message store.
        /// </summary>
        public AutoBuffer GetAutoBuffer()
        {
            return portMessages;
        }
    }
}
