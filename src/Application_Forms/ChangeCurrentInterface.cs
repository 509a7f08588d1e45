/*
 * Lists the scanner's interfaces by name, in the order the scanner returns them, and preselects
 * the current one. The list box rows and the Interfaces list stay aligned index for index, so
 * ChangeToInterface maps the selection straight back to a descriptor. OK is enabled only while a
 * row is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// Modal list of the scanner's interfaces with the current one selected. On OK,
    /// ChangeToInterface is the interface picked.
    /// </summary>
    public class ChangeCurrentInterface : Form
    {
        private Logger Log;
        private ListBox InterfaceList;
        private Button OK_B;
        private Button Cancel_B;
        private List<InterfaceDescriptor> Interfaces;

        public ChangeCurrentInterface()
        {
            InitializeComponent();
            Log = new Logger(this);

            ScannerAbstraction scanner = MasterMDI.GetMasterMDI.Scanner;
            Interfaces = scanner.GetAllInterfaces();
            ushort current = scanner.GetCurrentInterface().InterfaceID;
            foreach (InterfaceDescriptor id in Interfaces)
            {
                InterfaceList.Items.Add(id.InterfaceName);
                if (id.InterfaceID == current)
                {
                    // Selecting the row just added, at index Count - 1, raises
                    // SelectedIndexChanged and so enables OK. If no interface matches, OK stays
                    // disabled until the user picks a row.
                    InterfaceList.SelectedIndex = InterfaceList.Items.Count - 1;
                }
            }
            Log.Log("{0} interfaces listed, current is {1:X4}.", Interfaces.Count, current);
        }

        public InterfaceDescriptor ChangeToInterface
        {
            // OK is enabled only with a selection, so after OK the index is 0 or more and points
            // into the aligned Interfaces list.
            get { return Interfaces[InterfaceList.SelectedIndex]; }
        }

        /// <summary>
        /// Off-line mode needs an interface: the window can only be left through OK.
        /// </summary>
        public void DisableNoSelection()
        {
            Cancel_B.Visible = false;
            CancelButton = null;
            ControlBox = false;
        }

        private void InterfaceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            OK_B.Enabled = InterfaceList.SelectedIndex >= 0;
        }

        private void InitializeComponent()
        {
            this.InterfaceList = new ListBox();
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            // 
            // InterfaceList
            // 
            this.InterfaceList.Location = new Point(12, 12);
            this.InterfaceList.Name = "InterfaceList";
            this.InterfaceList.Size = new Size(260, 160);
            this.InterfaceList.TabIndex = 0;
            this.InterfaceList.SelectedIndexChanged += new EventHandler(this.InterfaceList_SelectedIndexChanged);
            // 
            // OK_B
            // 
            this.OK_B.DialogResult = DialogResult.OK;
            this.OK_B.Enabled = false;
            this.OK_B.Location = new Point(116, 182);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = 1;
            this.OK_B.Text = "OK";
            // 
            // Cancel_B
            // 
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(197, 182);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = 2;
            this.Cancel_B.Text = "Cancel";
            // 
            // ChangeCurrentInterface
            // 
            this.AcceptButton = this.OK_B;
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(284, 217);
            this.Controls.Add(this.InterfaceList);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeCurrentInterface";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Change Current Interface";
            this.ResumeLayout(false);
        }
    }
}
