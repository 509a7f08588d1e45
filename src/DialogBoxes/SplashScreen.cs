/*
 * Shows a borderless, top-most splash form and closes it automatically 2.5 seconds after it loads.
 */
using System;
using System.Windows.Forms;

namespace Scanalyzer.DialogBoxes
{
    public partial class SplashScreen : Form
    {
        Timer t = new Timer();

        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashScreen_Load(object sender, EventArgs e)
        {
            t.Tick += new EventHandler(t_Tick);
            // The interval is in milliseconds, so 2500 is 2.5 seconds.
            t.Interval = 2500;
            t.Enabled = true;
            t.Start();
        }
        void t_Tick(object sender, EventArgs e)
        {
            // When the timer is detected that there is a tick, splashscreen close
            this.Close();
            // The timer is stopped after Close so that it does not tick again.
            t.Stop();
            t.Enabled = false;
        }
    }
}
