using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Modal editor of the console's own command buttons: a name, the command in hex and the
    /// number of bytes to ask for on each press, one row per button, kept in the settings group
    /// Buttons as name = "command,bytes".
    /// </summary>
    public class ButtonEditor : Form
    {
        private const string Group = "Buttons";
        private Logger Log;
        private DataGridView ButtonGrid;
        private Button OK_B;
        private Button Cancel_B;

        public ButtonEditor()
        {
            InitializeComponent();
            Log = new Logger(this);
            foreach (CustomButton cb in GetButtons())
            {
                ButtonGrid.Rows.Add(cb.ButtonName, cb.Command, cb.PromptForBytes.ToString());
            }
        }

        /// <summary>
        /// The stored buttons, by name.
        /// </summary>
        public static List<CustomButton> GetButtons()
        {
            List<CustomButton> buttons = new List<CustomButton>();
            using (DataSaver d = new DataSaver(Group))
            {
                foreach (string name in d.GetValues())
                {
                    string[] parts = d.GetString(name, ",0").Split(',');
                    CustomButton b = new CustomButton();
                    b.ButtonName = name;
                    b.Command = parts[0];
                    b.PromptForBytes = int.Parse(parts[1]);
                    buttons.Add(b);
                }
            }
            buttons.Sort((a, b) => string.CompareOrdinal(a.ButtonName, b.ButtonName));
            return buttons;
        }

        /// <summary>
        /// Replaces the stored buttons with the rows that have a name. The command is kept as plain
        /// hex, because the console sends it as it is; a row that is not whole bytes of hex, or
        /// whose byte count is not a number from 0, keeps the window open.
        /// </summary>
        private void OK_B_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> rows = new Dictionary<string, string>();
            ButtonGrid.EndEdit();
            foreach (DataGridViewRow row in ButtonGrid.Rows)
            {
                string name = Convert.ToString(row.Cells[0].Value).Trim();
                string command = Convert.ToString(row.Cells[1].Value).Replace(" ", "").ToUpper();
                string bytes = Convert.ToString(row.Cells[2].Value).Trim();
                if ("" == name)
                {
                    continue;
                }
                byte[] hex;
                int count;
                if (0 == command.Length || 0 != command.Length % 2 || !SupportFunctions.TryHexStringToByteArray(command, out hex)
                    || !int.TryParse("" == bytes ? "0" : bytes, out count) || count < 0)
                {
                    MessageBox.Show("Button \"" + name + "\" needs a command of whole bytes in hex and a byte count of 0 or more.", "Buttons",
                        MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                    return;
                }
                rows[name] = command + "," + count;
            }
            using (DataSaver d = new DataSaver(Group))
            {
                foreach (string name in d.GetValues())
                {
                    d.DelValue(name);
                }
                foreach (KeyValuePair<string, string> kv in rows)
                {
                    d.SetString(kv.Key, kv.Value);
                }
            }
            Log.Log("{0} custom buttons kept.", rows.Count);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.ButtonGrid = new DataGridView();
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            // 
            // ButtonGrid
            // 
            this.ButtonGrid.Columns.Add("ButtonName", "Name");
            this.ButtonGrid.Columns.Add("Command", "Command (hex)");
            this.ButtonGrid.Columns.Add("PromptForBytes", "Bytes to ask for");
            this.ButtonGrid.Columns[1].Width = 180;
            this.ButtonGrid.Location = new Point(12, 12);
            this.ButtonGrid.Name = "ButtonGrid";
            this.ButtonGrid.Size = new Size(480, 220);
            this.ButtonGrid.TabIndex = 0;
            // 
            // OK_B
            // 
            this.OK_B.Location = new Point(336, 242);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = 1;
            this.OK_B.Text = "OK";
            this.OK_B.Click += new EventHandler(this.OK_B_Click);
            // 
            // Cancel_B
            // 
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(417, 242);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = 2;
            this.Cancel_B.Text = "Cancel";
            // 
            // ButtonEditor
            // 
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(504, 277);
            this.Controls.Add(this.ButtonGrid);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ButtonEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Buttons";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// A command button of the user's: its caption, the command in plain hex, and how many bytes
    /// to ask for and append on each press.
    /// </summary>
    public class CustomButton
    {
        public string ButtonName;
        public string Command;
        public int PromptForBytes;
    }
}
