using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// The feature keys of a scanner type. The features are the values of the settings group
    /// Scanners\&lt;type&gt;\FeatureKey: value name = feature name, value = its bit in the feature
    /// set as a number (1, 2, 4, ...). The list ticks those that are on in the scanner's feature
    /// set; a user with secure status may tick others and write the new set, anyone else only
    /// sees it. The window works on the scanner connected when it opened: if that one stops
    /// answering, the scanner's own teardown closes the window.
    /// </summary>
    public class FeatureKey : Form
    {
        private Logger Log = new Logger("FeatureKey");
        private CheckedListBox Features_List;
        private Button Write_Button;
        private List<UInt16> Bits = new List<UInt16>();
        private BasicFRSScanner Scanner;

        public FeatureKey()
        {
            InitializeComponent();
        }

        public FeatureKey(string scannerType)
        {
            InitializeComponent();
            Scanner = (BasicFRSScanner)MasterMDI.GetMasterMDI.Scanner;
            using (DataSaver ds = new DataSaver("Scanners\\" + scannerType + "\\FeatureKey"))
            {
                foreach (string name in ds.GetValues())
                {
                    Features_List.Items.Add(name);
                    Bits.Add((UInt16)ds.GetInt(name, 0));
                }
            }
            Text = (SecurityHandler.userHasSecureStatus ? "Manage" : "View") + " Feature Key(s): " + scannerType;
            Features_List.Enabled = SecurityHandler.userHasSecureStatus;
            Write_Button.Enabled = SecurityHandler.userHasSecureStatus;
        }

        /// <summary>
        /// Set true once the window is shown: the feature set is read from the scanner.
        /// </summary>
        public bool FeatureKeyWindowState
        {
            set
            {
                if (value)
                {
                    ShowFeatureKey();
                }
            }
        }

        /// <summary>
        /// Closes the window from any thread; the never-shown default instance is left alone.
        /// </summary>
        public void closeFeatureKeyWindow()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(Close));
            }
        }

        private void ShowFeatureKey()
        {
            UInt16 featureSet = Scanner.GetFeatureKey();
            Log.Log("Feature set read: {0:X4}", featureSet);
            for (int i = 0; i < Bits.Count; i++)
            {
                Features_List.SetItemChecked(i, (featureSet & Bits[i]) != 0);
            }
        }

        /// <summary>
        /// Clears every listed feature in the scanner, sets the ticked ones, then shows what the
        /// scanner holds.
        /// </summary>
        private void Write_Button_Click(object sender, EventArgs e)
        {
            UInt16 featureSet = 0;
            UInt16 mask = 0;
            for (int i = 0; i < Bits.Count; i++)
            {
                mask |= Bits[i];
                if (Features_List.GetItemChecked(i))
                {
                    featureSet |= Bits[i];
                }
            }
            Scanner.SetFeatureKey(featureSet, mask);
            ShowFeatureKey();
        }

        private void InitializeComponent()
        {
            this.Features_List = new CheckedListBox();
            this.Write_Button = new Button();
            this.SuspendLayout();
            // 
            // Features_List
            // 
            this.Features_List.CheckOnClick = true;
            this.Features_List.Dock = DockStyle.Fill;
            this.Features_List.Name = "Features_List";
            this.Features_List.TabIndex = 0;
            // 
            // Write_Button
            // 
            this.Write_Button.Dock = DockStyle.Bottom;
            this.Write_Button.Name = "Write_Button";
            this.Write_Button.TabIndex = 1;
            this.Write_Button.Text = "&Write";
            this.Write_Button.Click += new EventHandler(this.Write_Button_Click);
            // 
            // FeatureKey
            // 
            this.ClientSize = new System.Drawing.Size(280, 240);
            this.Controls.Add(this.Features_List);
            this.Controls.Add(this.Write_Button);
            this.Name = "FeatureKey";
            this.Text = "Feature Key(s)";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
