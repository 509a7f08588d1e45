/*
 * Fills a read-only text box once, when the window loads, with the messages held by the logging
 * register; lines logged later do not appear until the window is opened again.
 */
using System;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Shows the run's log: the lines logged since the last Clear, one window at a time.
    /// </summary>
    public class LogViewerWindow : Form
    {
        /// <summary>
        /// Static, so every instance shares it: only setLogViewerLogWindow_State sets it, and
        /// closing any instance clears it.
        /// </summary>
        private static bool isOpen;
        private TextBox LogText;

        public LogViewerWindow()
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
            this.Text = "Log Viewer";
            this.Load += new EventHandler(this.LogViewerWindow_Load);
            this.FormClosed += new FormClosedEventHandler(this.LogViewerWindow_FormClosed);
        }

        public bool getLogViewerLogWindow_State()
        {
            return isOpen;
        }

        public void setLogViewerLogWindow_State(bool state)
        {
            isOpen = state;
        }

        private void LogViewerWindow_Load(object sender, EventArgs e)
        {
            LogText.Lines = LoggingSingletonRegister.GetLoggingSingletonRegister().GetMessages().ToArray();
        }

        private void LogViewerWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            isOpen = false;
        }
    }
}
