/*
 * Open and Save both send text through ShowScript, which rebuilds ULE for the version in the
 * drop-down and refills the text box and size label, so the file written is the cleaned text
 * rather than what was typed. The last folder used by either dialog is remembered under
 * ULE_SCRIPT.
 */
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
        /// <summary>
        /// Null until the first open or save; replaced each time ShowScript runs.
        /// </summary>
        private ConfigurationULE ULE;
        private TextBox ScriptText;
        private ComboBox VersionBox;
        private Label SizeLabel;
        private FlowLayoutPanel ButtonBar;
        private Button OpenButton;
        private Button SaveButton;

        public ULEScriptEditor()
        {
            InitializeComponent();
            Log = new Logger(this);
        }

        private void InitializeComponent()
        {
            this.ButtonBar = new FlowLayoutPanel();
            this.OpenButton = new Button();
            this.SaveButton = new Button();
            this.VersionBox = new ComboBox();
            this.SizeLabel = new Label();
            this.ScriptText = new TextBox();
            this.ButtonBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonBar
            // 
            this.ButtonBar.AutoSize = true;
            this.ButtonBar.Controls.Add(this.OpenButton);
            this.ButtonBar.Controls.Add(this.SaveButton);
            this.ButtonBar.Controls.Add(this.VersionBox);
            this.ButtonBar.Controls.Add(this.SizeLabel);
            this.ButtonBar.Dock = DockStyle.Top;
            this.ButtonBar.Name = "ButtonBar";
            this.ButtonBar.TabIndex = 1;
            // 
            // OpenButton
            // 
            this.OpenButton.AutoSize = true;
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.TabIndex = 0;
            this.OpenButton.Text = "Open...";
            this.OpenButton.Click += new EventHandler(this.OpenButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.AutoSize = true;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.TabIndex = 1;
            this.SaveButton.Text = "Save...";
            this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
            // 
            // VersionBox
            // 
            this.VersionBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.VersionBox.Items.AddRange(new object[] { ULEVersion.ULEVersion1, ULEVersion.ULEVersion2 });
            this.VersionBox.Name = "VersionBox";
            this.VersionBox.SelectedIndex = 0;
            this.VersionBox.TabIndex = 2;
            // 
            // SizeLabel
            // 
            this.SizeLabel.Anchor = AnchorStyles.Left;
            this.SizeLabel.AutoSize = true;
            this.SizeLabel.Name = "SizeLabel";
            this.SizeLabel.TabIndex = 3;
            // 
            // ScriptText
            // 
            this.ScriptText.AcceptsReturn = true;
            this.ScriptText.AcceptsTab = true;
            this.ScriptText.Dock = DockStyle.Fill;
            this.ScriptText.Font = new Font(FontFamily.GenericMonospace, 9);
            this.ScriptText.Multiline = true;
            this.ScriptText.Name = "ScriptText";
            this.ScriptText.ScrollBars = ScrollBars.Both;
            this.ScriptText.TabIndex = 0;
            this.ScriptText.WordWrap = false;
            // 
            // ULEScriptEditor
            // 
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.ScriptText);
            this.Controls.Add(this.ButtonBar);
            this.Name = "ULEScriptEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ULE Script Editor";
            this.ButtonBar.ResumeLayout(false);
            this.ButtonBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Cleans text through ConfigurationULE for the chosen version and shows the result.
        /// </summary>
        private void ShowScript(string text)
        {
            // The cast relies on the drop-down holding ULEVersion values; it starts on the first.
            ULE = ConfigurationULE.LoadFromFile(text, (ULEVersion)VersionBox.SelectedItem);
            ScriptText.Text = ULE.ULEText;
            SizeLabel.Text = String.Format("Version: {0}   Size: {1} bytes", ULE.Version, ULE.ByteSize);
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            using (DataSaver folderSaver = new DataSaver("FolderSaver"))
            {
                // Falls back to the working folder when no folder has been stored; a cancelled
                // dialog stores nothing.
                ofd.InitialDirectory = folderSaver.GetString("ULE_SCRIPT", Directory.GetCurrentDirectory());
                ofd.Filter = "ULE Script (*.txt)|*.txt|All Files (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    folderSaver.SetString("ULE_SCRIPT", Path.GetDirectoryName(ofd.FileName));
                    ShowScript(File.ReadAllText(ofd.FileName));
                    // Reads ULE only after ShowScript has set it.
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
                    // Changing the version between open and save cleans the text again for the new
                    // version before it is written.
                    ShowScript(ScriptText.Text);
                    // Writes ULE.ULEText, so the saved file matches the refreshed text box.
                    File.WriteAllText(sfd.FileName, ULE.ULEText);
                    Log.Event("Saved ULE script {0}, {1} bytes", sfd.FileName, ULE.ByteSize);
                }
            }
        }
    }
}
