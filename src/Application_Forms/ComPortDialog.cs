/*
 * Keeps one serial port choice per settings group "ComPort\<key>". The rows are built at
 * construction, filled from the store on Load, and written back through the property setters on
 * OK. Each property opens the store for its one value, so the properties share no state but the
 * group name. The host port key adds four rows for the line settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Picks a serial port, kept per settings key: the scanner's service port by default, or
    /// "HOST_PORT", which also keeps the baud rate, parity, data bits and stop bits. Every
    /// property is stored as soon as it is set and read from the store each time, so any new
    /// instance sees the last choice. Building one opens no port.
    /// </summary>
    public class ComPortDialog : Form
    {
        private const string HostPortKey = "HOST_PORT";
        private static Logger Log = new Logger("ComPortDialog");
        /// <summary>
        /// The index order matches the stored Parity number, so parityBox.SelectedIndex is stored
        /// as it is.
        /// </summary>
        private static readonly string[] ParityNames = { "None", "Odd", "Even", "Mark", "Space" };

        private readonly string settingsGroup;
        /// <summary>
        /// True only for the host port key. It decides which rows exist; otherwise the four line
        /// boxes stay null, and every use of them is guarded by this flag.
        /// </summary>
        private readonly bool lineSettings;
        private ComboBox portBox;
        private ComboBox baudBox;
        private ComboBox parityBox;
        private ComboBox dataBitsBox;
        private ComboBox stopBitsBox;

        public ComPortDialog()
            : this("SCANNER_PORT")
        {
        }

        public ComPortDialog(string settingsKey)
        {
            settingsGroup = "ComPort\\" + settingsKey;
            lineSettings = settingsKey == HostPortKey;
            InitializeComponent();
        }

        /// <summary>
        /// The ports present now, sorted.
        /// </summary>
        public static List<string> ValidComPorts
        {
            get
            {
                List<string> ports = new List<string>(SerialPort.GetPortNames());
                // An ordinal sort puts "COM10" before "COM2", since '1' sorts before '2'.
                ports.Sort(StringComparer.Ordinal);
                return ports;
            }
        }

        /// <summary>
        /// The stored port; the first present port while none is stored.
        /// </summary>
        public string ComNumber
        {
            get
            {
                List<string> ports = ValidComPorts;
                // With nothing stored, the first port of the sorted list is used, for example
                // "COM1" out of COM1 and COM3, or "" when no port is present.
                return GetSetting("ComNumber", null) ?? (ports.Count > 0 ? ports[0] : "");
            }
            set { SetSetting("ComNumber", value); }
        }

        public int Baud
        {
            // Each getter parses the stored text again on every read, and falls back to its
            // default, here 9600, while nothing is stored.
            get { return int.Parse(GetSetting("Baud", "9600")); }
            set { SetSetting("Baud", value.ToString()); }
        }

        /// <summary>
        /// 0 None, 1 Odd, 2 Even, 3 Mark, 4 Space.
        /// </summary>
        public int Parity
        {
            get { return int.Parse(GetSetting("Parity", "0")); }
            set { SetSetting("Parity", value.ToString()); }
        }

        public int DataBits
        {
            get { return int.Parse(GetSetting("DataBits", "8")); }
            set { SetSetting("DataBits", value.ToString()); }
        }

        /// <summary>
        /// 1 or 2.
        /// </summary>
        public int StopBits
        {
            get { return int.Parse(GetSetting("StopBits", "1")); }
            set { SetSetting("StopBits", value.ToString()); }
        }

        /// <summary>
        /// The stored port opened, or null when it cannot be opened.
        /// </summary>
        public RS232Port ComPort
        {
            get
            {
                try
                {
                    // A new RS232Port is built on each read, for whatever port is stored at that
                    // moment. Any exception from it is logged and turned into null.
                    return new RS232Port(ComNumber);
                }
                catch (Exception ex)
                {
                    Log.Error("Could not open port {0}.", ComNumber);
                    Log.Error(ex);
                    return null;
                }
            }
        }

        private string GetSetting(string name, string defaultValue)
        {
            using (DataSaver d = new DataSaver(settingsGroup))
            {
                return d.GetString(name, defaultValue);
            }
        }

        private void SetSetting(string name, string value)
        {
            using (DataSaver d = new DataSaver(settingsGroup))
            {
                d.SetString(name, value);
            }
        }

        /// <summary>
        /// Lays out rows 30 pixels apart. row counts the rows added and sets the buttons' height
        /// and tab order: with the host port's five rows, the buttons sit at 16 + 150 = 166 and the
        /// window is 54 + 150 = 204 high.
        /// </summary>
        private void InitializeComponent()
        {
            int row = 0;
            portBox = AddRow("&Port:", ComboBoxStyle.DropDown, ref row);
            if (lineSettings)
            {
                baudBox = AddRow("&Baud:", ComboBoxStyle.DropDownList, ref row);
                parityBox = AddRow("P&arity:", ComboBoxStyle.DropDownList, ref row);
                dataBitsBox = AddRow("&Data Bits:", ComboBoxStyle.DropDownList, ref row);
                stopBitsBox = AddRow("&Stop Bits:", ComboBoxStyle.DropDownList, ref row);
            }

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(132, 16 + row * 30);
            ok.Size = new Size(80, 26);
            ok.TabIndex = row;
            ok.Click += new EventHandler(OK_Click);

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(220, 16 + row * 30);
            cancel.Size = new Size(80, 26);
            cancel.TabIndex = row + 1;

            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(312, 54 + row * 30);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = lineSettings ? "Set Host Port" : "Set Com Port";
            Load += new EventHandler(ComPortDialog_Load);
        }

        /// <summary>
        /// Adds one label and one box at the current row, then moves row on. The box's tab index is
        /// the row, so tab order follows the layout from top to bottom.
        /// </summary>
        private ComboBox AddRow(string caption, ComboBoxStyle style, ref int row)
        {
            Label label = new Label();
            label.Text = caption;
            label.Location = new Point(12, 15 + row * 30);
            label.Size = new Size(80, 20);

            ComboBox box = new ComboBox();
            box.DropDownStyle = style;
            box.Location = new Point(100, 12 + row * 30);
            box.Size = new Size(200, 24);
            box.TabIndex = row;

            Controls.Add(label);
            Controls.Add(box);
            row++;
            return box;
        }

        /// <summary>
        /// Fills the lists when the dialog is shown; the port box also takes a typed name.
        /// </summary>
        private void ComPortDialog_Load(object sender, EventArgs e)
        {
            // Filling on Load lists the ports that are present when the dialog is shown.
            portBox.Items.AddRange(ValidComPorts.ToArray());
            portBox.Text = ComNumber;
            if (lineSettings)
            {
                baudBox.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
                // If the stored text is not in the list, for example a stored 14400, setting
                // SelectedItem leaves the box with no selection.
                baudBox.SelectedItem = Baud.ToString();
                parityBox.Items.AddRange(ParityNames);
                // The stored number is used as the list index, from 0 for None to 4 for Space.
                parityBox.SelectedIndex = Parity;
                dataBitsBox.Items.AddRange(new object[] { "7", "8" });
                dataBitsBox.SelectedItem = DataBits.ToString();
                stopBitsBox.Items.AddRange(new object[] { "1", "2" });
                stopBitsBox.SelectedItem = StopBits.ToString();
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            // A typed name is kept as entered, after trimming, and is not checked against the
            // ports present.
            ComNumber = portBox.Text.Trim();
            if (lineSettings)
            {
                // The boxes hold strings, so each selected item is cast back to a string and
                // parsed into the stored number.
                Baud = int.Parse((string)baudBox.SelectedItem);
                Parity = parityBox.SelectedIndex;
                DataBits = int.Parse((string)dataBitsBox.SelectedItem);
                StopBits = int.Parse((string)stopBitsBox.SelectedItem);
            }
            Log.Log("Port {0} set to {1}.", settingsGroup, ComNumber);
        }
    }
}
