/*
 * Keys and the values in force are matched by index, so each name in Keys must sit at the same
 * position as its MasterMDI field. OK writes each control's value under its key, then
 * MasterMDI.LoadTimeouts reads them again, while Cancel stores nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// In namespace Scanalyzer, so that CommandConsole's "Timeouts" cannot resolve to Mono's internal
// System.IO.Ports.Timeouts.
namespace Scanalyzer
{
    /// <summary>
    /// Modal editor of the nine timeouts (ms) that MasterMDI.LoadTimeouts reads. It shows the ones
    /// in force; OK stores them and has the main window load them again.
    /// </summary>
    public class Timeouts : Form
    {
        private static readonly string[] Keys = { "LockTimeout", "InterMessageDelay", "SendRecieveTimeout",
            "RestartScannerTimeout", "EnterBootloaderDelay", "FirmwareUpdateTimeout", "ConnectResponseTimeout",
            "ConnectToScannerTimeout", "ReclaimSectorsTimeout" };

        private Logger Log;
        private NumericUpDown[] Values = new NumericUpDown[Keys.Length];
        private Button OK_B;
        private Button Cancel_B;

        public Timeouts()
        {
            // Must run first: it creates the controls that the loop below fills.
            InitializeComponent();
            Log = new Logger(this);
            int[] inForce = { MasterMDI.LockTimeout, MasterMDI.InterMessageDelay, MasterMDI.SendRecieveTimeout,
                MasterMDI.RestartScannerTimeout, MasterMDI.EnterBootloaderDelay, MasterMDI.FirmwareUpdateTimeout,
                MasterMDI.ConnectResponseTimeout, MasterMDI.ConnectToScannerimeout, MasterMDI.ReclaimSectorsTimeout };
            for (int i = 0; i < Keys.Length; i++)
            {
                // The controls accept 0 to int.MaxValue, so a value in force must lie in that
                // range.
                Values[i].Value = inForce[i];
            }
        }

        private void OK_B_Click(object sender, EventArgs e)
        {
            using (DataSaver d = new DataSaver())
            {
                for (int i = 0; i < Keys.Length; i++)
                {
                    // The cap at int.MaxValue keeps this cast to int from overflowing.
                    d.SetInt(Keys[i], (int)Values[i].Value);
                }
            }
            Log.Log("Timeouts changed.");
            // The button's DialogResult closes the dialog after this handler returns.
            MasterMDI.GetMasterMDI.LoadTimeouts();
        }

        private void InitializeComponent()
        {
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            for (int i = 0; i < Keys.Length; i++)
            {
                Label label = new Label();
                label.Location = new Point(12, 15 + i * 28);
                label.Size = new Size(210, 20);
                label.Text = Keys[i] + " (ms):";
                this.Values[i] = new NumericUpDown();
                this.Values[i].Location = new Point(226, 12 + i * 28);
                this.Values[i].Maximum = int.MaxValue;
                this.Values[i].Name = Keys[i];
                this.Values[i].Size = new Size(100, 22);
                this.Values[i].TabIndex = i;
                this.Controls.Add(label);
                this.Controls.Add(this.Values[i]);
            }
            // 
            // OK_B
            // 
            this.OK_B.DialogResult = DialogResult.OK;
            this.OK_B.Location = new Point(170, 20 + Keys.Length * 28);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = Keys.Length;
            this.OK_B.Text = "OK";
            this.OK_B.Click += new EventHandler(this.OK_B_Click);
            // 
            // Cancel_B
            // 
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(251, 20 + Keys.Length * 28);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = Keys.Length + 1;
            this.Cancel_B.Text = "Cancel";
            // 
            // Timeouts
            // 
            this.AcceptButton = this.OK_B;
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(338, 55 + Keys.Length * 28);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Timeouts";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Timeouts";
            this.ResumeLayout(false);
        }
    }
}
