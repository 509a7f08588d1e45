/*
 * The buttons forward to MasterMDI's menu handlers with their own sender and arguments.
 * UpdateConnectionStatus repaints the label, picture and set of buttons from MasterMDI's scanner
 * and flags. The lock and unlock calls may come from any thread and reach the panel through
 * BeginInvoke, disabling or enabling all six buttons at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// The dashboard that stays open inside the main window: the connection state, the picture of
    /// the scanner, and buttons for the main window's jobs. The buttons call MasterMDI's own
    /// handlers and are shown as the File menu shows its items.
    /// </summary>
    public class QuickManager : Form
    {
        private Logger Log = new Logger("Quick Manager");
        private Label statusLabel;
        private PictureBox scannerPicture;
        private FlowLayoutPanel buttonPanel;
        private Button connectButton;
        private Button configManagerButton;
        private Button changeInterfaceButton;
        private Button commandConsoleButton;
        private Button updateScannerButton;
        private Button uleScriptEditorButton;

        public QuickManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read on each use rather than kept in a field.
        /// </summary>
        private static MasterMDI MDI
        {
            get { return MasterMDI.GetMasterMDI; }
        }

        private void InitializeComponent()
        {
            this.statusLabel = new Label();
            this.scannerPicture = new PictureBox();
            this.buttonPanel = new FlowLayoutPanel();
            this.connectButton = new Button();
            this.configManagerButton = new Button();
            this.changeInterfaceButton = new Button();
            this.commandConsoleButton = new Button();
            this.updateScannerButton = new Button();
            this.uleScriptEditorButton = new Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.Font = new Font(this.Font.FontFamily, 11F, FontStyle.Bold);
            this.statusLabel.Location = new Point(12, 12);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(436, 24);
            this.statusLabel.TabIndex = 0;
            // 
            // scannerPicture
            // 
            this.scannerPicture.BorderStyle = BorderStyle.FixedSingle;
            this.scannerPicture.Location = new Point(12, 44);
            this.scannerPicture.Name = "scannerPicture";
            this.scannerPicture.Size = new Size(220, 220);
            this.scannerPicture.SizeMode = PictureBoxSizeMode.Zoom;
            this.scannerPicture.TabIndex = 1;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.connectButton);
            this.buttonPanel.Controls.Add(this.configManagerButton);
            this.buttonPanel.Controls.Add(this.changeInterfaceButton);
            this.buttonPanel.Controls.Add(this.commandConsoleButton);
            this.buttonPanel.Controls.Add(this.updateScannerButton);
            this.buttonPanel.Controls.Add(this.uleScriptEditorButton);
            this.buttonPanel.FlowDirection = FlowDirection.TopDown;
            this.buttonPanel.Location = new Point(244, 44);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new Size(204, 220);
            this.buttonPanel.TabIndex = 2;
            this.buttonPanel.WrapContents = false;
            // 
            // connectButton
            // 
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new Size(196, 30);
            this.connectButton.TabIndex = 0;
            this.connectButton.Text = "Connect To Scanner";
            this.connectButton.Click += new EventHandler(this.connectButton_Click);
            // 
            // configManagerButton
            // 
            this.configManagerButton.Name = "configManagerButton";
            this.configManagerButton.Size = new Size(196, 30);
            this.configManagerButton.TabIndex = 1;
            this.configManagerButton.Text = "Configuration Manager";
            this.configManagerButton.Click += new EventHandler(this.configManagerButton_Click);
            // 
            // changeInterfaceButton
            // 
            this.changeInterfaceButton.Name = "changeInterfaceButton";
            this.changeInterfaceButton.Size = new Size(196, 30);
            this.changeInterfaceButton.TabIndex = 2;
            this.changeInterfaceButton.Text = "Change Interface";
            this.changeInterfaceButton.Click += new EventHandler(this.changeInterfaceButton_Click);
            // 
            // commandConsoleButton
            // 
            this.commandConsoleButton.Name = "commandConsoleButton";
            this.commandConsoleButton.Size = new Size(196, 30);
            this.commandConsoleButton.TabIndex = 3;
            this.commandConsoleButton.Text = "Command Console";
            this.commandConsoleButton.Click += new EventHandler(this.commandConsoleButton_Click);
            // 
            // updateScannerButton
            // 
            this.updateScannerButton.Name = "updateScannerButton";
            this.updateScannerButton.Size = new Size(196, 30);
            this.updateScannerButton.TabIndex = 4;
            this.updateScannerButton.Text = "Update Scanner";
            this.updateScannerButton.Click += new EventHandler(this.updateScannerButton_Click);
            // 
            // uleScriptEditorButton
            // 
            this.uleScriptEditorButton.Name = "uleScriptEditorButton";
            this.uleScriptEditorButton.Size = new Size(196, 30);
            this.uleScriptEditorButton.TabIndex = 5;
            this.uleScriptEditorButton.Text = "ULE Script Editor";
            this.uleScriptEditorButton.Click += new EventHandler(this.uleScriptEditorButton_Click);
            // 
            // QuickManager
            // 
            this.ControlBox = false;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.scannerPicture);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickManager";
            this.ShowIcon = false;
            this.ClientSize = new Size(460, 296);
            this.Text = "Quick Manager";
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            // UpdateConnectionStatus relabels this button Disconnect while a scanner exists; the
            // click goes to the same handler in both states.
            MDI.connectToScannerToolStripMenuItem_Click(sender, e);
        }

        private void configManagerButton_Click(object sender, EventArgs e)
        {
            MDI.manageConfigurationToolStripMenuItem_Click(sender, e);
        }

        private void changeInterfaceButton_Click(object sender, EventArgs e)
        {
            MDI.changeInterfaceToolStripMenuItem_Click(sender, e);
        }

        private void commandConsoleButton_Click(object sender, EventArgs e)
        {
            MDI.commandConsoleToolStripMenuItem_Click(sender, e);
        }

        private void updateScannerButton_Click(object sender, EventArgs e)
        {
            MDI.updateScannerToolStripMenuItem_Click(sender, e);
        }

        private void uleScriptEditorButton_Click(object sender, EventArgs e)
        {
            MDI.uLEScriptEditorToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Shows the state of MasterMDI's scanner. It reads nothing from the scanner over the port.
        /// </summary>
        public void UpdateConnectionStatus()
        {
            ScannerAbstraction scanner = MDI.Scanner;
            bool connected = scanner != null && scanner.IsConnected;
            ScannerInformation info = ScannerIdentifier.LastScannerInformation;

            // The checks run in order: no scanner, then off-line mode, then connection, so a
            // scanner in off-line mode reports Off-line Mode even when IsConnected is true.
            if (scanner == null)
            {
                statusLabel.Text = "Not Connected.";
            }
            else if (MasterMDI.ScannerInOffLineMode)
            {
                statusLabel.Text = "Off-line Mode.";
            }
            else if (connected)
            {
                // Without identification information the type is left out, giving just Connected.
                statusLabel.Text = info == null ? "Connected." : "Connected: " + info.ScannerType;
            }
            else
            {
                statusLabel.Text = "Scanner Not Communicating.";
            }
            Log.Log("Status: {0}", statusLabel.Text);

            // With no scanner the picture is cleared.
            scannerPicture.Image = scanner == null ? null : scanner.GetImage();
            connectButton.Text = scanner == null ? "Connect To Scanner" : "Disconnect";
            // As in the File menu: off-line configuration is offered to advanced users only, the
            // console and the update only for a scanner on the port.
            configManagerButton.Visible = scanner != null || MasterMDI.AdvancedUser;
            // Example: with no scanner and an advanced user, only the connect and configuration
            // buttons show; a scanner that stops answering keeps configuration and interface but
            // hides console and update.
            changeInterfaceButton.Visible = scanner != null;
            commandConsoleButton.Visible = connected;
            updateScannerButton.Visible = connected;
        }

        public void LockTheQuickManagerButtonPanel()
        {
            if (InvokeRequired)
            {
                // Queued to the window's thread and returned at once, so the panel may still be
                // enabled when the caller continues.
                BeginInvoke(new Action(LockTheQuickManagerButtonPanel));
                return;
            }
            buttonPanel.Enabled = false;
        }

        public void UnLockTheQuickManagerButtonPanel()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UnLockTheQuickManagerButtonPanel));
                return;
            }
            buttonPanel.Enabled = true;
        }

        /// <summary>
        /// Off-line mode turns the connect button off; whoever ends the mode turns it on again.
        /// </summary>
        public void ChangeConnectDisconnectButtonEnabledState(bool enabled)
        {
            // Touches the control directly, so it must be called on the window's thread.
            connectButton.Enabled = enabled;
        }
    }
}
