/*
 * Asks for a fixed number of bytes in hex. Each edit of the text box works out again whether OK
 * may be pressed, and the caller reads HexStringBytes once the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Modal prompt for the bytes a custom button leaves open: OK is enabled only while the box
    /// holds exactly that many bytes in hex (spaces allowed).
    /// </summary>
    public class BytePrompt : Form
    {
        private int NumberOfBytes;
        private Label PromptLabel;
        private TextBox BytesText;
        private Button OK_B;
        private Button Cancel_B;

        public BytePrompt(int numberOfBytes)
        {
            NumberOfBytes = numberOfBytes;
            InitializeComponent();
            PromptLabel.Text = "Enter " + numberOfBytes + " byte(s) in hex:";
        }

        /// <summary>
        /// The bytes typed, as hex digits without spaces.
        /// </summary>
        public string HexStringBytes
        {
            get { return BytesText.Text.Replace(" ", "").ToUpper(); }
        }

        private void BytesText_TextChanged(object sender, EventArgs e)
        {
            byte[] bytes;
            // The length test runs first. For 2 bytes, "1A 2B" (four digits once the space is
            // gone) goes on to the hex check, while "1A2" fails at once.
            OK_B.Enabled = HexStringBytes.Length == 2 * NumberOfBytes && SupportFunctions.TryHexStringToByteArray(HexStringBytes, out bytes);
        }

        private void InitializeComponent()
        {
            this.PromptLabel = new Label();
            this.BytesText = new TextBox();
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            // 
            // PromptLabel
            // 
            this.PromptLabel.Location = new Point(12, 12);
            this.PromptLabel.Name = "PromptLabel";
            this.PromptLabel.Size = new Size(260, 20);
            // 
            // BytesText
            // 
            this.BytesText.Location = new Point(12, 36);
            this.BytesText.Name = "BytesText";
            this.BytesText.Size = new Size(260, 22);
            this.BytesText.TabIndex = 0;
            this.BytesText.TextChanged += new EventHandler(this.BytesText_TextChanged);
            // 
            // OK_B
            // 
            this.OK_B.DialogResult = DialogResult.OK;
            this.OK_B.Enabled = false;
            this.OK_B.Location = new Point(116, 68);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = 1;
            this.OK_B.Text = "OK";
            // 
            // Cancel_B
            // 
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(197, 68);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = 2;
            this.Cancel_B.Text = "Cancel";
            // 
            // BytePrompt
            // 
            this.AcceptButton = this.OK_B;
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(284, 103);
            this.Controls.Add(this.PromptLabel);
            this.Controls.Add(this.BytesText);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BytePrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Bytes";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
