/*
 * Loads one scanner type's stored statistics into a grid and writes the grid back when OK is
 * pressed. GetStats reads the group named in Group, so the constructor sets Group before calling
 * it. On OK, every named row is checked first, and only then is the group emptied and refilled. A
 * failure therefore never leaves the store half-written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Modal editor of the statistics the console reads from one type of scanner: a name and the
    /// statistic's id (one hex byte) per row, kept in the settings group Statistics\&lt;type&gt;.
    /// </summary>
    public class StatisticsConfiguration : Form
    {
        private Logger Log;
        private string Group;
        private DataGridView StatsGrid;
        private Button OK_B;
        private Button Cancel_B;

        public StatisticsConfiguration(string scannerID)
        {
            InitializeComponent();
            Log = new Logger(this);
            // Without a type the group would be Statistics itself.
            Group = "Statistics\\" + ("" == scannerID ? "Unknown" : scannerID);
            // Group must already be set here, since GetStats reads from it.
            foreach (StatsCommands s in GetStats())
            {
                StatsGrid.Rows.Add(s.Name, s.value.ToString("X2"));
            }
        }

        /// <summary>
        /// The stored statistics in id order, each with no result yet.
        /// </summary>
        public List<StatsCommands> GetStats()
        {
            List<StatsCommands> stats = new List<StatsCommands>();
            using (DataSaver d = new DataSaver(Group))
            {
                foreach (string name in d.GetValues())
                {
                    StatsCommands s = new StatsCommands();
                    s.Name = name;
                    // A stored value such as "0A" parses to 10. A missing value falls back to
                    // "00", which is 0.
                    s.value = byte.Parse(d.GetString(name, "00"), NumberStyles.HexNumber);
                    stats.Add(s);
                }
            }
            // The list is sorted by id, not by name: ids 1F and 03 come back as 03 then 1F.
            stats.Sort((a, b) => a.value.CompareTo(b.value));
            return stats;
        }

        /// <summary>
        /// Replaces the stored list with the rows that have a name; an id that is not one hex byte
        /// keeps the window open.
        /// </summary>
        private void OK_B_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> rows = new Dictionary<string, string>();
            // Commits the cell still being edited, so its text is part of the values read below.
            StatsGrid.EndEdit();
            foreach (DataGridViewRow row in StatsGrid.Rows)
            {
                // The empty new-row line has null cells, and Convert.ToString turns them into "",
                // so that row is skipped like any unnamed row.
                string name = Convert.ToString(row.Cells[0].Value).Trim();
                string id = Convert.ToString(row.Cells[1].Value).Trim();
                if ("" == name)
                {
                    continue;
                }
                byte b;
                // Accepts one or two hex digits without a prefix. "a" passes as 10, but "1FF"
                // overflows and fails.
                if (!byte.TryParse(id, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                {
                    MessageBox.Show("The id of \"" + name + "\" must be one byte in hex, 00 to FF.", "Statistics",
                        MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                    return;
                }
                // Stores the id as two upper-case digits, so "a" becomes "0A". When two rows share
                // a name, the later one wins.
                rows[name] = b.ToString("X2");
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
            Log.Log("{0} statistics kept for {1}.", rows.Count, Group);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.StatsGrid = new DataGridView();
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            // 
            // StatsGrid
            // 
            this.StatsGrid.Columns.Add("StatName", "Name");
            this.StatsGrid.Columns.Add("StatId", "Id (hex)");
            this.StatsGrid.Columns[0].Width = 220;
            this.StatsGrid.Location = new Point(12, 12);
            this.StatsGrid.Name = "StatsGrid";
            this.StatsGrid.Size = new Size(380, 220);
            this.StatsGrid.TabIndex = 0;
            // 
            // OK_B
            // 
            this.OK_B.Location = new Point(236, 242);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = 1;
            this.OK_B.Text = "OK";
            this.OK_B.Click += new EventHandler(this.OK_B_Click);
            // 
            // Cancel_B
            // 
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(317, 242);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = 2;
            this.Cancel_B.Text = "Cancel";
            // 
            // StatisticsConfiguration
            // 
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(404, 277);
            this.Controls.Add(this.StatsGrid);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatisticsConfiguration";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Statistics";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// One statistic: its name, its id on the scanner, and the text of the value last read.
    /// </summary>
    public class StatsCommands
    {
        public string Name;
        public byte value;
        /// <summary>
        /// Left null here; only the value's reader fills it.
        /// </summary>
        public string result;
    }
}
