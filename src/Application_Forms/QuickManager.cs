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

        private static MasterMDI MDI
        {
            get { return MasterMDI.GetMasterMDI; }
        }

        private void InitializeComponent()
        {
            statusLabel = new Label();
            statusLabel.Location = new Point(12, 12);
            statusLabel.Size = new Size(436, 24);
            statusLabel.Font = new Font(Font.FontFamily, 11F, FontStyle.Bold);

            scannerPicture = new PictureBox();
            scannerPicture.Location = new Point(12, 44);
            scannerPicture.Size = new Size(220, 220);
            scannerPicture.SizeMode = PictureBoxSizeMode.Zoom;
            scannerPicture.BorderStyle = BorderStyle.FixedSingle;

            buttonPanel = new FlowLayoutPanel();
            buttonPanel.Location = new Point(244, 44);
            buttonPanel.Size = new Size(204, 220);
            buttonPanel.FlowDirection = FlowDirection.TopDown;
            buttonPanel.WrapContents = false;

            connectButton = AddButton("Connect To Scanner", (s, e) => MDI.connectToScannerToolStripMenuItem_Click(s, e));
            configManagerButton = AddButton("Configuration Manager", (s, e) => MDI.manageConfigurationToolStripMenuItem_Click(s, e));
            changeInterfaceButton = AddButton("Change Interface", (s, e) => MDI.changeInterfaceToolStripMenuItem_Click(s, e));
            commandConsoleButton = AddButton("Command Console", (s, e) => MDI.commandConsoleToolStripMenuItem_Click(s, e));
            updateScannerButton = AddButton("Update Scanner", (s, e) => MDI.updateScannerToolStripMenuItem_Click(s, e));
            uleScriptEditorButton = AddButton("ULE Script Editor", (s, e) => MDI.uLEScriptEditorToolStripMenuItem_Click(s, e));

            Controls.Add(statusLabel);
            Controls.Add(scannerPicture);
            Controls.Add(buttonPanel);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ClientSize = new Size(460, 296);
            Text = "Quick Manager";
        }

        private Button AddButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Size = new Size(196, 30);
            b.TabIndex = buttonPanel.Controls.Count;
            b.Click += click;
            buttonPanel.Controls.Add(b);
            return b;
        }

        /// <summary>
        /// Shows the state of MasterMDI's scanner. It reads nothing from the scanner over the port.
        /// </summary>
        public void UpdateConnectionStatus()
        {
            ScannerAbstraction scanner = MDI.Scanner;
            bool connected = scanner != null && scanner.IsConnected;
            ScannerInformation info = ScannerIdentifier.LastScannerInformation;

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
                statusLabel.Text = info == null ? "Connected." : "Connected: " + info.ScannerType;
            }
            else
            {
                statusLabel.Text = "Scanner Not Communicating.";
            }
            Log.Log("Status: {0}", statusLabel.Text);

            scannerPicture.Image = scanner == null ? null : scanner.GetImage();
            connectButton.Text = scanner == null ? "Connect To Scanner" : "Disconnect";
            // As in the File menu: off-line configuration is offered to advanced users only, the
            // console and the update only for a scanner on the port.
            configManagerButton.Visible = scanner != null || MasterMDI.AdvancedUser;
            changeInterfaceButton.Visible = scanner != null;
            uleScriptEditorButton.Visible = scanner != null;
            commandConsoleButton.Visible = connected;
            updateScannerButton.Visible = connected;
        }

        public void LockTheQuickManagerButtonPanel()
        {
            if (InvokeRequired)
            {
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
            connectButton.Enabled = enabled;
        }
    }
}
