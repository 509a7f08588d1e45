using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer.DialogBoxes
{
    /// <summary>
    /// Modal editor for one tag of a configuration: one InterfaceValueEditor row per block
    /// interface. OK writes the rows' values back into the configuration.
    /// </summary>
    public class TagEditor : Form
    {
        private Logger Log;
        private Label TagNameLabel;
        private FlowLayoutPanel RowPanel;
        private Button OK_B;
        private Button Cancel_B;

        private ConfigurationContainer Config;
        private TagItemDetails Details;
        /// <summary>
        /// The rows of the interfaces that have this tag; the other rows show only their name.
        /// </summary>
        private List<InterfaceValueEditor> ValidRows = new List<InterfaceValueEditor>();

        public TagEditor(ConfigurationContainer config, UInt16 tagID)
        {
            InitializeComponent();
            Log = new Logger(this);
            Config = config;
            ConfigurationItemManager cim = config.ConfigMaster;
            Details = cim.TagItems[tagID];
            TagNameLabel.Text = String.Format("{0}  ({1:X4})", Details.TagDetails.name, tagID);

            List<UInt16> interfaces = cim.BlockInterfaces();
            foreach (UInt16 inf in interfaces)
            {
                TagContainer tc = config.GetInterfaceTagItem(inf, tagID);
                InterfaceValueEditor row = new InterfaceValueEditor(cim, tagID, tc, inf, interfaces.Count > 1, this);
                row.TagUpdated += new InterfaceValueEditor.UpdateTag(Row_TagUpdated);
                row.SetAllInterfaces += new InterfaceValueEditor.UpdateTag(Row_SetAllInterfaces);
                RowPanel.Controls.Add(row);
                if (tc != null && tc.Valid)
                {
                    ValidRows.Add(row);
                }
            }
        }

        /// <summary>
        /// The rows let a value that is not valid go when the mouse is over this button.
        /// </summary>
        public Button TagCancelButton
        {
            get { return Cancel_B; }
        }

        private void Row_TagUpdated(TagContainer tc, UInt16 inf)
        {
            Log.Log("Tag {0:X4} on interface {1:X4} set to {2}.", tc.TagID, inf, SupportFunctions.ByteArraytoHexString(tc.Value));
        }

        private void Row_SetAllInterfaces(TagContainer tc, UInt16 inf)
        {
            Log.Log("Tag {0:X4} from interface {1:X4} applied to all interfaces.", tc.TagID, inf);
            foreach (InterfaceValueEditor row in ValidRows)
            {
                row.PublicTagContainer = tc;
            }
        }

        private void OK_B_Click(object sender, EventArgs e)
        {
            // A shown value the tag refuses keeps the editor open and shows why. Rows of
            // interfaces without the tag show no editor and are not checked.
            if (!ValidateChildren(ValidationConstraints.Visible))
            {
                return;
            }
            // An enumeration row with no pick is left as it was.
            foreach (InterfaceValueEditor row in ValidRows)
            {
                TagContainer tc = row.PublicTagContainer;
                if (Details.ValidateTagItem(tc, false, true))
                {
                    Config.SetInterfaceTagItem(row.Interface, tc);
                }
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.TagNameLabel = new Label();
            this.RowPanel = new FlowLayoutPanel();
            this.OK_B = new Button();
            this.Cancel_B = new Button();
            this.SuspendLayout();
            // 
            // TagNameLabel
            // 
            this.TagNameLabel.Location = new Point(12, 9);
            this.TagNameLabel.Name = "TagNameLabel";
            this.TagNameLabel.Size = new Size(420, 20);
            // 
            // RowPanel
            // 
            this.RowPanel.AutoScroll = true;
            this.RowPanel.FlowDirection = FlowDirection.TopDown;
            this.RowPanel.Location = new Point(12, 32);
            this.RowPanel.Name = "RowPanel";
            this.RowPanel.Size = new Size(436, 300);
            this.RowPanel.TabIndex = 0;
            this.RowPanel.WrapContents = false;
            // 
            // OK_B
            // 
            this.OK_B.Location = new Point(292, 342);
            this.OK_B.Name = "OK_B";
            this.OK_B.Size = new Size(75, 23);
            this.OK_B.TabIndex = 1;
            this.OK_B.Text = "OK";
            this.OK_B.Click += new EventHandler(this.OK_B_Click);
            // 
            // Cancel_B
            // 
            this.Cancel_B.CausesValidation = false;
            this.Cancel_B.DialogResult = DialogResult.Cancel;
            this.Cancel_B.Location = new Point(373, 342);
            this.Cancel_B.Name = "Cancel_B";
            this.Cancel_B.Size = new Size(75, 23);
            this.Cancel_B.TabIndex = 2;
            this.Cancel_B.Text = "Cancel";
            // 
            // TagEditor
            // 
            this.CancelButton = this.Cancel_B;
            this.ClientSize = new Size(460, 377);
            this.Controls.Add(this.TagNameLabel);
            this.Controls.Add(this.RowPanel);
            this.Controls.Add(this.OK_B);
            this.Controls.Add(this.Cancel_B);
            // The rows' buttons are 20 pixels high; under Mono their text shows only in a font
            // this small.
            this.Font = new Font("Microsoft Sans Serif", 7F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TagEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Tag Editor";
            this.ResumeLayout(false);
        }
    }
}
