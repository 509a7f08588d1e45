using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Modal editor for a ULE script file. The text is shown as ConfigurationULE cleans it for the
    /// chosen ULE version, with its size in bytes, and is saved the same way.
    /// </summary>
    public class ULEScriptEditor : Form
    {
        private Logger Log;
        private ConfigurationULE ULE;
        private TextBox ScriptText;
        private ComboBox VersionBox;
        private Label SizeLabel;

        public ULEScriptEditor()
        {
            InitializeComponent();
            Log = new Logger(this);
        }

        private void InitializeComponent()
        {
            Button openButton = new Button { Text = "Open...", AutoSize = true };
            Button saveButton = new Button { Text = "Save...", AutoSize = true };
            openButton.Click += new EventHandler(OpenButton_Click);
            saveButton.Click += new EventHandler(SaveButton_Click);
            VersionBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            VersionBox.Items.AddRange(new object[] { ULEVersion.ULEVersion1, ULEVersion.ULEVersion2 });
            VersionBox.SelectedIndex = 0;
            SizeLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { openButton, saveButton, VersionBox, SizeLabel });
            ScriptText = new TextBox
            {
                Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false,
                ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9)
            };
            Controls.Add(ScriptText);
            Controls.Add(bar);
            Text = "ULE Script Editor";
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Cleans text through ConfigurationULE for the chosen version and shows the result.
        /// </summary>
        private void ShowScript(string text)
        {
            ULE = ConfigurationULE.LoadFromFile(text, (ULEVersion)VersionBox.SelectedItem);
            ScriptText.Text = ULE.ULEText;
            SizeLabel.Text = String.Format("Version: {0}   Size: {1} bytes", ULE.Version, ULE.ByteSize);
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            using (DataSaver folderSaver = new DataSaver("FolderSaver"))
            {
                ofd.InitialDirectory = folderSaver.GetString("ULE_SCRIPT", Directory.GetCurrentDirectory());
                ofd.Filter = "ULE Script (*.txt)|*.txt|All Files (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    folderSaver.SetString("ULE_SCRIPT", Path.GetDirectoryName(ofd.FileName));
                    ShowScript(File.ReadAllText(ofd.FileName));
                    Log.Event("Opened ULE script {0}, {1} bytes", ofd.FileName, ULE.ByteSize);
                }
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            using (DataSaver folderSaver = new DataSaver("FolderSaver"))
            {
                sfd.InitialDirectory = folderSaver.GetString("ULE_SCRIPT", Directory.GetCurrentDirectory());
                sfd.Filter = "ULE Script (*.txt)|*.txt|All Files (*.*)|*.*";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    folderSaver.SetString("ULE_SCRIPT", Path.GetDirectoryName(sfd.FileName));
                    ShowScript(ScriptText.Text);
                    File.WriteAllText(sfd.FileName, ULE.ULEText);
                    Log.Event("Saved ULE script {0}, {1} bytes", sfd.FileName, ULE.ByteSize);
                }
            }
        }
    }
}
