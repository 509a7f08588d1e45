/*
 * Shows and edits one configuration for the scanner held by the main window. Load reads the full
 * configuration, lays the active block over a stored one, and builds a tag tree whose tag nodes
 * carry their tag numbers in Tag. ShowValues then rewrites every tag node's text from Active. Each
 * load button swaps Active for a new container and redraws; save and push use Active as it stands.
 * The static open flag answers other code, and two marshalled methods let other threads disable
 * the push button or close the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Scanalyzer.DialogBoxes;

namespace Scanalyzer.Application_Forms
{
    /// <summary>
    /// MDI child, one at a time, that shows the active configuration's tags by category with their
    /// values for the current interface. Tags are edited through TagEditor; the configuration can
    /// be replaced by the default or master configuration or a .tex file, saved to a .tex file, and
    /// pushed to a connected scanner. Closing it ends off-line mode.
    /// </summary>
    public class ConfigManager : Form
    {
        /// <summary>
        /// Static, so that any instance, even one just built, reports the window that is open. It
        /// is set on Load and cleared on FormClosed.
        /// </summary>
        private static bool CM_WindowIsOpen = false;

        private Logger Log;
        /// <summary>
        /// The configuration every button works on. The load buttons replace it whole, and it stays
        /// null when Load finds neither a Factory nor a User block.
        /// </summary>
        private ConfigurationContainer Active;

        private Label ConfigNameLabel;
        private TreeView TagTree;
        private Button EditTag_B;
        private Button LoadDefault_B;
        private Button LoadMaster_B;
        private Button LoadFile_B;
        private Button SaveFile_B;
        private Button PushActive_B;
        private GroupBox SaveOptions;
        private CheckBox AddComments_C;
        private CheckBox DoRestore_C;
        private CheckBox MasterRestore_C;
        private CheckBox CommitToUser_C;
        private CheckBox CommitToFactory_C;
        private Label Customer_L;
        private TextBox Customer_T;
        private Label ConfigID_L;
        private TextBox ConfigID_T;

        public ConfigManager()
        {
            InitializeComponent();
            Log = new Logger(this);
            MdiParent = MasterMDI.GetMasterMDI;
        }

        /// <summary>
        /// Asked on a freshly built instance, so the open state is kept for the class.
        /// </summary>
        public bool getCMWindow_State()
        {
            return CM_WindowIsOpen;
        }

        public bool activateDeactivatePushActiveToScannerButton
        {
            set { activateDeactivatePushActiveToScanner(value); }
        }

        /// <summary>
        /// A call from another thread is queued to the UI thread with BeginInvoke and returns at
        /// once, so the button may change after the call has returned.
        /// </summary>
        public void activateDeactivatePushActiveToScanner(bool active)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(activateDeactivatePushActiveToScanner), active);
                return;
            }
            PushActive_B.Enabled = active;
        }

        /// <summary>
        /// The scanner closes this window from its port thread when it stops answering.
        /// </summary>
        public new void Close()
        {
            if (InvokeRequired)
            {
                // Queued rather than invoked, so the calling thread does not wait on the UI
                // thread.
                BeginInvoke(new Action(Close));
                return;
            }
            base.Close();
        }

        private static ScannerAbstraction Scanner
        {
            get { return MasterMDI.GetMasterMDI.Scanner; }
        }

        private void ConfigManager_Load(object sender, EventArgs e)
        {
            CM_WindowIsOpen = true;
            // A window that reads the configuration afresh holds no changes that a lost scanner
            // could have left unpushed.
            SupportFunctions.ConfigManagerErrorState = false;
            Log.Log("Loading the configuration from the scanner.");

            // The active configuration holds the current interface only; it is laid over the
            // scanner's stored blocks so every interface can be edited, and keeps its own name
            // and the areas it is committed to.
            ComplexConfigContainer full = Scanner.GetFullConfig();
            // Factory is taken when present, User otherwise, as the base that the active block is
            // laid on.
            Active = full.Factory ?? full.User;
            // A scanner lost while it was read has closed this window already.
            if (Active == null)
            {
                return;
            }
            // From the active block come the current interface, its values merged over the base,
            // its name, and its User and Factory areas.
            Active.CurrentInterface = full.Active.CurrentInterface;
            Active.MergeOverwriteConfig(full.Active);
            Active.ConfigurationName = full.Active.ConfigurationName;
            Active.User = full.Active.User;
            Active.Factory = full.Active.Factory;

            ConfigurationItemManager cim = Active.ConfigMaster;
            // Subcategory nodes are added before the category's own tags, so each category node
            // lists its subcategories first.
            foreach (string category in cim.CategoriesAndValues.Keys)
            {
                TreeNode node = TagTree.Nodes.Add(category);
                foreach (KeyValuePair<string, List<string>> sub in cim.CatSubCategories[category])
                {
                    AddTagNodes(node.Nodes.Add(sub.Key), sub.Value);
                }
                AddTagNodes(node, cim.CategoriesAndValues[category]);
            }
            TagTree.ExpandAll();
            ShowValues();

            // The push button reflects the connection as it is on load; later changes come through
            // activateDeactivatePushActiveToScanner.
            PushActive_B.Enabled = Scanner.IsConnected;
        }

        private void AddTagNodes(TreeNode parent, List<string> tagNames)
        {
            foreach (string name in tagNames)
            {
                TreeNode node = parent.Nodes.Add(name);
                // Tag holds the boxed ushort tag number, which ShowValues and EditTag_Click unbox
                // with (ushort). A null Tag marks a category or subcategory node.
                node.Tag = Active.ConfigMaster.TagNameToNumber[name];
            }
        }

        private void ShowValues()
        {
            ConfigurationItemManager cim = Active.ConfigMaster;
            // The label names the configuration and the current interface, for example "MyConfig
            // Interface: USB", with four spaces between them.
            ConfigNameLabel.Text = String.Format("{0}    Interface: {1}", Active.ConfigurationName, cim.InterfaceToNames[Active.CurrentInterface]);
            // BeginUpdate and EndUpdate stop the tree from repainting for each of the many node
            // texts rewritten below.
            TagTree.BeginUpdate();
            ShowValues(TagTree.Nodes);
            TagTree.EndUpdate();
        }

        /// <summary>
        /// Walks the whole tree depth first and rewrites only the nodes that carry a tag number.
        /// </summary>
        private void ShowValues(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag != null)
                {
                    ushort tagID = (ushort)node.Tag;
                    // A tag node reads as name, colon, value, for example "Beep : On". The text is
                    // rebuilt from the name each time, so repeated calls do not pile up values.
                    node.Text = Active.ConfigMaster.TagNumberToName[tagID] + " : " + ValueText(tagID);
                }
                ShowValues(node.Nodes);
            }
        }

        /// <summary>
        /// The value as the user reads it: the name of an enumeration value, the number of a
        /// range, hex otherwise; empty when the tag is not on the current interface.
        /// </summary>
        private string ValueText(ushort tagID)
        {
            TagContainer tc = Active[tagID];
            if (tc == null || !tc.Valid)
            {
                return "";
            }
            TagStrings ts = Active.ConfigMaster.TagItems[tagID].TagDetails;
            string hex = SupportFunctions.ByteArraytoHexString(tc.Value);
            if (ts.type == "Enumeration")
            {
                // An enumeration value is found by comparing its stored hex text with the tag's
                // hex. With no match the hex itself is shown, for example "0A".
                foreach (KeyValuePair<string, string> value in ts.Values)
                {
                    if (value.Value == hex)
                    {
                        return value.Key;
                    }
                }
            }
            else if (ts.type == "Range")
            {
                // A range shows its bytes read as a number rather than as hex.
                return SupportFunctions.ByteArrayToIntString(tc.Value);
            }
            return hex;
        }

        private void EditTag_Click(object sender, EventArgs e)
        {
            TreeNode node = TagTree.SelectedNode;
            if (node == null || node.Tag == null)
            {
                return;
            }
            // The editor is given Active and the tag number; the tree is redrawn only after OK.
            TagEditor editor = new TagEditor(Active, (ushort)node.Tag);
            if (editor.ShowDialog() == DialogResult.OK)
            {
                ShowValues();
            }
        }

        private void TagTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selecting the double-clicked node first lets EditTag_Click read it as the selection.
            TagTree.SelectedNode = e.Node;
            EditTag_Click(sender, e);
        }

        private void LoadDefault_Click(object sender, EventArgs e)
        {
            ConfigurationContainer read = Scanner.GetDefaultConfig();
            // A scanner lost while it was read has closed this window already.
            if (read == null)
            {
                return;
            }
            // The loaded configuration replaces Active whole, including its current interface,
            // which the label then shows.
            Active = read;
            ShowValues();
        }

        private void LoadMaster_Click(object sender, EventArgs e)
        {
            ConfigurationContainer read = Scanner.GetMasterConfig();
            // A scanner lost while it was read has closed this window already.
            if (read == null)
            {
                return;
            }
            Active = read;
            ShowValues();
        }

        private void LoadFile_Click(object sender, EventArgs e)
        {
            ConfigurationFileReader reader = new ConfigurationFileReader(Scanner);
            bool loaded;
            try
            {
                // False leaves Active as it was; only true takes the reader's FileConfig.
                loaded = reader.LoadAfile();
            }
            catch (Exception ex)
            {
                // A code line that is not hex: the configuration shown stays.
                Log.Error(ex);
                MessageBox.Show("Invalid Config File.", "Invalid Config File.",
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            if (loaded)
            {
                Active = reader.FileConfig;
                ShowValues();
            }
        }

        private void SaveFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Config Files *.tex |*.tex";
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The writer leaves the configuration on the block of the final interface.
            ushort current = Active.CurrentInterface;
            ConfigWriterDetails cwd = new ConfigWriterDetails();
            cwd._Config = Active;
            cwd.AddComments = AddComments_C.Checked;
            cwd.DoRestore = DoRestore_C.Checked;
            cwd.MasterRestore = MasterRestore_C.Checked;
            cwd.CommitToUser = CommitToUser_C.Checked;
            cwd.CommitToFactory = CommitToFactory_C.Checked;
            cwd.Customer = Customer_T.Text;
            cwd.ConfigID = ConfigID_T.Text;
            cwd.FinalInterface = current;
            cwd.File = new StreamWriter(sfd.FileName);
            new ConfigurationFileWriter(cwd).MakeConfig();
            // Put back after writing, so the label and tree keep the interface they showed before
            // the save.
            Active.CurrentInterface = current;
            Log.Log("Configuration saved to {0}.", sfd.FileName);
        }

        private void PushActive_Click(object sender, EventArgs e)
        {
            // Returns silently when no scanner is connected.
            if (Scanner == null || !Scanner.IsConnected)
            {
                return;
            }
            // Set after the scanner stopped answering: what is shown may not be what it holds.
            if (SupportFunctions.ConfigManagerErrorState)
            {
                MessageBox.Show("The scanner stopped responding. Reconnect before pushing a configuration.", "Can not push the configuration.",
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                return;
            }
            Log.Log("Push the active configuration to the scanner.");
            // Pushes Active as it stands now, including edits that were not saved to any file.
            Scanner.SetFullConfig(Active);
        }

        private void ConfigManager_FormClosed(object sender, FormClosedEventArgs e)
        {
            CM_WindowIsOpen = false;
            // In off-line mode, closing this window also clears the main window's scanner. It then
            // enables the connect button again and unlocks the file menu items and the feature key
            // buttons.
            if (MasterMDI.ScannerInOffLineMode)
            {
                Log.Log("Leaving off-line mode.");
                MasterMDI.ScannerInOffLineMode = false;
                MasterMDI master = MasterMDI.GetMasterMDI;
                master.Scanner = null;
                master.GetQuickManagerHandle().ChangeConnectDisconnectButtonEnabledState(true);
                master.UnLockFileMenuDisconnect_ManageFeatureKeyButtons();
            }
        }

        /// <summary>
        /// All side buttons share x 552 and a width of 200; only their y position differs.
        /// </summary>
        private Button MakeButton(string text, int y, EventHandler click)
        {
            Button b = new Button();
            b.Location = new Point(552, y);
            b.Size = new Size(200, 25);
            b.Text = text;
            b.Click += click;
            this.Controls.Add(b);
            return b;
        }

        /// <summary>
        /// Check boxes go into SaveOptions, so their y is measured inside the group box, and their
        /// starting state is the default for that save option.
        /// </summary>
        private CheckBox MakeCheckBox(string text, int y, bool check)
        {
            CheckBox c = new CheckBox();
            c.Location = new Point(10, y);
            c.Size = new Size(180, 20);
            c.Text = text;
            c.Checked = check;
            this.SaveOptions.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// Buttons and check boxes are made through the helpers, which add them to the form or to
        /// the group box themselves. SaveOptions must therefore exist before the check boxes are
        /// made.
        /// </summary>
        private void InitializeComponent()
        {
            this.ConfigNameLabel = new Label();
            this.TagTree = new TreeView();
            this.SaveOptions = new GroupBox();
            this.Customer_L = new Label();
            this.Customer_T = new TextBox();
            this.ConfigID_L = new Label();
            this.ConfigID_T = new TextBox();
            this.SuspendLayout();
            // 
            // ConfigNameLabel
            // 
            this.ConfigNameLabel.Location = new Point(12, 9);
            this.ConfigNameLabel.Name = "ConfigNameLabel";
            this.ConfigNameLabel.Size = new Size(740, 20);
            // 
            // TagTree
            // 
            this.TagTree.HideSelection = false;
            this.TagTree.Location = new Point(12, 32);
            this.TagTree.Name = "TagTree";
            this.TagTree.Size = new Size(530, 470);
            this.TagTree.TabIndex = 0;
            this.TagTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.TagTree_NodeMouseDoubleClick);
            this.Controls.Add(this.TagTree);
            this.Controls.Add(this.ConfigNameLabel);
            // 
            // buttons
            // 
            this.EditTag_B = MakeButton("Edit Tag", 32, new EventHandler(this.EditTag_Click));
            this.LoadDefault_B = MakeButton("Load Default Configuration", 72, new EventHandler(this.LoadDefault_Click));
            this.LoadMaster_B = MakeButton("Load Master Configuration", 102, new EventHandler(this.LoadMaster_Click));
            this.LoadFile_B = MakeButton("Load Configuration File...", 142, new EventHandler(this.LoadFile_Click));
            this.SaveFile_B = MakeButton("Save Configuration File...", 172, new EventHandler(this.SaveFile_Click));
            this.PushActive_B = MakeButton("Push Active to Scanner", 477, new EventHandler(this.PushActive_Click));
            // 
            // SaveOptions
            // 
            this.SaveOptions.Location = new Point(552, 207);
            this.SaveOptions.Name = "SaveOptions";
            this.SaveOptions.Size = new Size(200, 255);
            this.SaveOptions.Text = "Save Options";
            this.AddComments_C = MakeCheckBox("Add Comments", 20, true);
            this.DoRestore_C = MakeCheckBox("Restore Interface First", 45, false);
            this.MasterRestore_C = MakeCheckBox("Restore From Master", 70, true);
            this.CommitToUser_C = MakeCheckBox("Commit To User", 95, true);
            this.CommitToFactory_C = MakeCheckBox("Commit To Factory", 120, false);
            this.Customer_L.Location = new Point(10, 150);
            this.Customer_L.Size = new Size(180, 16);
            this.Customer_L.Text = "Customer:";
            this.Customer_T.Location = new Point(10, 168);
            this.Customer_T.Size = new Size(180, 20);
            this.ConfigID_L.Location = new Point(10, 198);
            this.ConfigID_L.Size = new Size(180, 16);
            this.ConfigID_L.Text = "Config ID (10 characters):";
            this.ConfigID_T.Location = new Point(10, 216);
            this.ConfigID_T.MaxLength = 10;
            this.ConfigID_T.Size = new Size(180, 20);
            this.SaveOptions.Controls.Add(this.Customer_L);
            this.SaveOptions.Controls.Add(this.Customer_T);
            this.SaveOptions.Controls.Add(this.ConfigID_L);
            this.SaveOptions.Controls.Add(this.ConfigID_T);
            this.Controls.Add(this.SaveOptions);
            // 
            // ConfigManager
            // 
            this.ClientSize = new Size(764, 514);
            this.Name = "ConfigManager";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Configuration Manager";
            this.Load += new EventHandler(this.ConfigManager_Load);
            this.FormClosed += new FormClosedEventHandler(this.ConfigManager_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
