using System;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class InterfaceValueEditor : UserControl
    {
        public delegate void UpdateTag(TagContainer tc, UInt16 inf);

        private Scanalyzer.DialogBoxes.TagEditor TagEditorControl;
        private UInt16 TagID;
        private UInt16 InterfaceID;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();

        private System.Windows.Forms.Button LoadDefault;
        private System.Windows.Forms.TextBox TagEditText;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button ApplyToAll;
        private System.Windows.Forms.ComboBox EnumRangeBox;

        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
		
		public event Scanalyzer.InterfaceValueEditor.UpdateTag TagUpdated;
		public event Scanalyzer.InterfaceValueEditor.UpdateTag SetAllInterfaces;

        public InterfaceValueEditor()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public InterfaceValueEditor(ConfigurationItemManager cim,ushort tag_id, TagContainer tc, UInt16 inf, bool MultiInterface, Scanalyzer.DialogBoxes.TagEditor Editor)
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.TagEditorControl = Editor;                                     //Link the control's master so it can access it's variables.
            CIM=cim;
                
            LocalDetails = cim.TagItems[tag_id];                        //Set pointer to the structure that holds this tag's details
            InterfaceID = inf;

            if (tc == null || tc.Valid == false)                                //something is wrong with the tag validity, so hide the editing controls for this tag.
            {
                this.LoadDefault.Visible = false;
                this.LoadDefault.Hide();
                this.ApplyToAll.Visible = false;
                this.ApplyToAll.Hide();
                this.TagEditText.Visible = false;
                this.TagEditText.Hide();
                this.EnumRangeBox.Visible = false;
                this.EnumRangeBox.Hide();
                return;
            }


            if (MultiInterface == true)
            {
                this.ApplyToAll.Enabled = true;
                this.ApplyToAll.Visible = true;
                this.ApplyToAll.Show();
            }
            else
            {
                this.ApplyToAll.Visible = false;
                this.ApplyToAll.Enabled = false;
                this.ApplyToAll.Hide();
            }

            this.groupBox1.Text = cim.InterfaceToNames[inf] + ":";
            this.LoadDefault.Visible = true;            //we're good to go; make sure we can actually do some work.
            this.LoadDefault.Show();

            string type=LocalDetails.TagDetails.type;

            if (type == "Enumeration")                         //An Enumeration is shown in the drop down box
            {
                this.TagEditText.Visible = false;
                this.TagEditText.Hide();
                this.EnumRangeBox.Visible = true;
                this.EnumRangeBox.Show();
            }
            else
            {
                this.TagEditText.Visible = true;
                this.TagEditText.Show();
                this.EnumRangeBox.Visible = false;
                this.EnumRangeBox.Hide();
            }

            this.PublicTagContainer = tc;
        }


        public UInt16 Interface
        {
            get
            {
                return InterfaceID;
            }
        }

        public TagContainer PublicTagContainer
        {

            get
            {
                byte[] TagData = null;
                UInt32 uiVal;
                string sVal=null, type;

                type = LocalDetails.TagDetails.type;

                if (type == "Enumeration")
                {
                    if (EnumRangeBox.SelectedItem == null)  //no selection
			        {
                        return new TagContainer(TagID, TagData);
			        }

                    sVal = EnumRangeBox.SelectedItem.ToString();
                    sVal = LocalDetails.TagDetails.Values[sVal];
                    SupportFunctions.TryHexStringToByteArray(sVal, LocalDetails.Length, out TagData);
                }
                else if (type == "Range")
                {
                    if (TagEditText.Text.CompareTo("") != 0)
                    {
                        sVal = TagEditText.Text;
                        if (SupportFunctions.TryStringToInt(sVal, out uiVal))
                        {
                            TagData = SupportFunctions.IntStringToByteArray(sVal, LocalDetails.Length);
                        }
                    }
                }
                else
                {
                    if (TagEditText.Text.CompareTo("") != 0)
                    {
                        sVal = TagEditText.Text;
                        SupportFunctions.TryHexStringToByteArray(sVal, LocalDetails.Length, out TagData);
                    }
                }
                return new TagContainer(TagID, TagData);
            }
		    set
		    {  
                this.TagID = value.TagID;
                TagStrings _tagOptions = LocalDetails.TagDetails;
                String sItem=null;
                
                string type;
                
                type = _tagOptions.type;

                if (type == "Enumeration")                  // Enumeration
                {
                    sItem = SupportFunctions.ByteArraytoHexString(value.Value);
                    EnumRangeBox.Items.Clear();
                    foreach (String key in _tagOptions.Values.Keys)
                    {
                        EnumRangeBox.Items.Add(key);
                        if (_tagOptions.Values[key].CompareTo(sItem) == 0)	//if a match is found
                            sItem = key;	// return the key for presentation
                    }
                }
                else if (type == "Range")                   // Range
                {
                    sItem = SupportFunctions.ByteArrayToIntString(value.Value);             //I could have used a range validator for this, but more flexibility with having the setting all done for me in the byte array routines.
                    this.TagEditText.Text = sItem;
                    return;
                }
                else                                        // Everything Else
                {
                    sItem = SupportFunctions.ByteArraytoHexString(value.Value);
                    this.TagEditText.Text = sItem;
                    return;
                }

                this.EnumRangeBox.SelectedItem = sItem;	//set the drop down box	
		    }
		}

        private void LoadDefault_Click(object sender, EventArgs e)
        {
            ushort type = CIM.TranslateInterface(InterfaceID);
            this.PublicTagContainer = this.LocalDetails.DefaultInterfaceValues[type].Clone();
        }

        TagItemDetails LocalDetails { get; set; }
        ConfigurationItemManager CIM { get; set; }

        private void TagEditText_TextChanged(object sender, EventArgs e)
        {
        }

        private void EnumRangeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (TagUpdated != null)
                TagUpdated(this.PublicTagContainer, InterfaceID);
        }

        private void ApplyToAll_Click_1(object sender, EventArgs e)
        {
            if (SetAllInterfaces != null)
                SetAllInterfaces(this.PublicTagContainer, InterfaceID);
        }

        private void TagEditText_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (LocalDetails.ValidateTagItem(PublicTagContainer, false, true) == false)
            {
                //If the default button has focus, cancel the cancel so they can remove the 
                //code mistake
                if (this.ActiveControl == LoadDefault)
                    return;

                //if the tag editer is active, potential cancel.  Need to see if the mouse is still in the cancel box.
                if (TagEditorControl.ActiveControl != null)
                {
                    Button TagCancelButton = TagEditorControl.TagCancelButton;
                    System.Drawing.Rectangle rect = TagCancelButton.RectangleToScreen(TagCancelButton.ClientRectangle);
                    Point location = Cursor.Position;

                    bool res = rect.Contains(location);
                    if (res == true)            //If we are still inside the Cancel button's bounds, then the user is opting to cancel, cancel the cancel, and allow the user the chance...
                        return;
                }

                e.Cancel = true;		//Go back if invalid!

                this.toolTip1.IsBalloon = true;
                IWin32Window FormBeingValidated = this;
                if (TagEditText.Visible)
                    FormBeingValidated = TagEditText;
                else
                    FormBeingValidated = EnumRangeBox;
                this.toolTip1.Show(string.Empty, FormBeingValidated, 0);			//make sure the balloon disappears when the cancel is pressed.
                this.toolTip1.Show("The Value Entered is Invalid.", FormBeingValidated, 5000);
                this.toolTip1.Active = true;
            }
        }

        //When the data entry is valid, report the new value.
        private void TagEditText_Validated(object sender, EventArgs e)
        {
            if (TagUpdated != null)
                TagUpdated(this.PublicTagContainer, InterfaceID);	//set the associated tag to this new value...
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                this.toolTip1.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadDefault = new System.Windows.Forms.Button();
            this.TagEditText = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.EnumRangeBox = new System.Windows.Forms.ComboBox();
            this.ApplyToAll = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LoadDefault
            // 
            this.LoadDefault.Location = new System.Drawing.Point(312, 3);
            this.LoadDefault.Name = "LoadDefault";
            this.LoadDefault.Size = new System.Drawing.Size(88, 21);
            this.LoadDefault.TabIndex = 2;
            this.LoadDefault.Text = "Default";
            this.LoadDefault.UseVisualStyleBackColor = true;
            this.LoadDefault.Click += new System.EventHandler(this.LoadDefault_Click);
            // 
            // TagEditText
            // 
            this.TagEditText.Location = new System.Drawing.Point(6, 19);
            this.TagEditText.Name = "TagEditText";
            this.TagEditText.Size = new System.Drawing.Size(287, 22);
            this.TagEditText.TabIndex = 0;
            this.TagEditText.TextChanged += new System.EventHandler(this.TagEditText_TextChanged);
            this.TagEditText.Validating += new System.ComponentModel.CancelEventHandler(this.TagEditText_Validating);
            this.TagEditText.Validated += new System.EventHandler(this.TagEditText_Validated);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.EnumRangeBox);
            this.groupBox1.Controls.Add(this.TagEditText);
            this.groupBox1.Location = new System.Drawing.Point(3, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(303, 50);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // EnumRangeBox
            // 
            this.EnumRangeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EnumRangeBox.FormattingEnabled = true;
            this.EnumRangeBox.Location = new System.Drawing.Point(6, 18);
            this.EnumRangeBox.Name = "EnumRangeBox";
            this.EnumRangeBox.Size = new System.Drawing.Size(287, 24);
            this.EnumRangeBox.TabIndex = 1;
            this.EnumRangeBox.SelectedIndexChanged += new System.EventHandler(this.EnumRangeBox_SelectedIndexChanged);
            // 
            // ApplyToAll
            // 
            this.ApplyToAll.Location = new System.Drawing.Point(312, 30);
            this.ApplyToAll.Name = "ApplyToAll";
            this.ApplyToAll.Size = new System.Drawing.Size(88, 20);
            this.ApplyToAll.TabIndex = 6;
            this.ApplyToAll.Text = "Apply To All";
            this.ApplyToAll.UseVisualStyleBackColor = true;
            this.ApplyToAll.Click += new System.EventHandler(this.ApplyToAll_Click_1);
            // 
            // InterfaceValueEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.ApplyToAll);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.LoadDefault);
            this.DoubleBuffered = true;
            this.Name = "InterfaceValueEditor";
            this.Size = new System.Drawing.Size(405, 53);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Scanalyzer.InterfaceValueEditor", typeof(InterfaceValueEditor).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
