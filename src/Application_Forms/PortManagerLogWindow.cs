/*
 * Polls the main window's auto buffer on a Windows Forms timer, whose ticks run on the window's
 * thread, and shows its messages joined by newlines.
 */
using System;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// The Port Comms Viewer: the main window's port messages, refreshed twice a second, one
    /// window at a time.
    /// </summary>
    public class PortManagerLogWindow : Form
    {
        /// <summary>
        /// Static, so it tells whether any instance is open: it is set on Load and cleared on
        /// close.
        /// </summary>
        private static bool isOpen;
        private TextBox PortText;
        private Timer RefreshTimer;

        public PortManagerLogWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.PortText = new TextBox();
            this.PortText.Dock = DockStyle.Fill;
            this.PortText.Multiline = true;
            this.PortText.ReadOnly = true;
            this.PortText.ScrollBars = ScrollBars.Both;
            this.PortText.WordWrap = false;
            this.RefreshTimer = new Timer();
            this.RefreshTimer.Interval = 500;
            this.RefreshTimer.Tick += new EventHandler(this.RefreshTimer_Tick);
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.PortText);
            this.Text = "Port Comms Viewer";
            this.Load += new EventHandler(this.PortManagerLogWindow_Load);
            this.FormClosed += new FormClosedEventHandler(this.PortManagerLogWindow_FormClosed);
        }

        public bool getPortManagerLogWindow_State()
        {
            return isOpen;
        }

        private void PortManagerLogWindow_Load(object sender, EventArgs e)
        {
            isOpen = true;
            // Filling the text at once spares the first 500 ms wait.
            RefreshTimer_Tick(sender, e);
            RefreshTimer.Start();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            string text = string.Join(Environment.NewLine, MasterMDI.GetMasterMDI.GetAutoBuffer().GetMessages());
            // Resetting the text only on a change keeps the user's scroll position while nothing
            // new arrives; a change jumps to the end.
            if (text != PortText.Text)
            {
                PortText.Text = text;
                PortText.SelectionStart = text.Length;
                PortText.ScrollToCaret();
            }
        }

        private void PortManagerLogWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            RefreshTimer.Stop();
            isOpen = false;
        }
    }
}
