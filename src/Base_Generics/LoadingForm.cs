using System;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// The one progress window shown while the scanner is read or written: a line of text, an
    /// error line and a progress bar. Calls from another thread are passed to the window's thread.
    /// </summary>
    public class LoadingForm : Form
    {
        private static LoadingForm _Singleton;
        private Label InformationLabel;
        private Label ErrorLabel;
        private ProgressBar Progress;

        public static LoadingForm GetLoadingForm
        {
            get
            {
                if (_Singleton == null || _Singleton.IsDisposed)
                {
                    _Singleton = new LoadingForm();
                }
                return _Singleton;
            }
        }

        private LoadingForm()
        {
            InitializeComponent();
        }

        public void SetInformationText(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SetInformationText), text);
                return;
            }
            InformationLabel.Text = text;
            Refresh();
        }

        public void SetErrorMessage(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SetErrorMessage), text);
                return;
            }
            ErrorLabel.Text = text;
            Refresh();
        }

        /// <summary>
        /// Starts the progress bar again for count items.
        /// </summary>
        public void SetTotalItemCount(int count)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(SetTotalItemCount), count);
                return;
            }
            Progress.Value = 0;
            Progress.Maximum = Math.Max(count, 1);
            Refresh();
        }

        public void IncrementOne()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(IncrementOne));
                return;
            }
            if (Progress.Value < Progress.Maximum)
            {
                Progress.Value++;
            }
            Refresh();
        }

        /// <summary>
        /// Shows the window with no error and an empty progress bar.
        /// </summary>
        public void ShowLoading()
        {
            ErrorLabel.Text = "";
            Progress.Value = 0;
            Show();
            Refresh();
        }

        private void InitializeComponent()
        {
            this.InformationLabel = new Label();
            this.ErrorLabel = new Label();
            this.Progress = new ProgressBar();
            this.SuspendLayout();
            // 
            // InformationLabel
            // 
            this.InformationLabel.Location = new Point(12, 12);
            this.InformationLabel.Name = "InformationLabel";
            this.InformationLabel.Size = new Size(360, 40);
            this.InformationLabel.Text = "Loading...";
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.ForeColor = Color.Red;
            this.ErrorLabel.Location = new Point(12, 56);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new Size(360, 20);
            // 
            // Progress
            // 
            this.Progress.Location = new Point(12, 80);
            this.Progress.Name = "Progress";
            this.Progress.Size = new Size(360, 20);
            // 
            // LoadingForm
            // 
            this.ClientSize = new Size(384, 112);
            this.ControlBox = false;
            this.Controls.Add(this.InformationLabel);
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.Progress);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "LoadingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Please Wait";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
