using System;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// A live console of the log: each line the register receives while the window is open is
    /// appended.
    /// </summary>
    public class LoggingConsole : Form
    {
        private TextBox LogText;

        public LoggingConsole()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.LogText = new TextBox();
            this.LogText.Dock = DockStyle.Fill;
            this.LogText.Multiline = true;
            this.LogText.ReadOnly = true;
            this.LogText.ScrollBars = ScrollBars.Both;
            this.LogText.WordWrap = false;
            this.ClientSize = new System.Drawing.Size(700, 400);
            this.Controls.Add(this.LogText);
            this.Text = "Debug Logging";
            this.HandleCreated += new EventHandler(this.LoggingConsole_HandleCreated);
            this.HandleDestroyed += new EventHandler(this.LoggingConsole_HandleDestroyed);
        }

        /// <summary>
        /// Listens only while the window has a handle to append through.
        /// </summary>
        private void LoggingConsole_HandleCreated(object sender, EventArgs e)
        {
            LoggingSingletonRegister.GetLoggingSingletonRegister().MessageLogged += AddLine;
        }

        private void LoggingConsole_HandleDestroyed(object sender, EventArgs e)
        {
            LoggingSingletonRegister.GetLoggingSingletonRegister().MessageLogged -= AddLine;
        }

        /// <summary>
        /// Lines come from any thread, so they are appended on the window's thread.
        /// </summary>
        private void AddLine(string line)
        {
            BeginInvoke(new Action(() => LogText.AppendText(line + Environment.NewLine)));
        }
    }
}
