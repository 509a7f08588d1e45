/*
 * A settings window that loads Scanalyzer preferences from DataSaver stores into check boxes and
 * text boxes, and writes them back. The file paths and a few flags are saved when the form closes,
 * while the rest are written the moment their box changes. UpdateSecurityBoxes decides which
 * controls appear, based on the advanced-user box and on SecurityHandler's key and secure status,
 * giving three tiers. Setting control values in code raises their change handlers, so loading can
 * itself persist values, mark the form dirty or rerun the visibility logic. Changing the CEZ path,
 * the log path or debug mode marks the form dirty, and OK then offers to restart the application.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using Scanalyzer.Base_Generics;
using System.Text;


namespace Scanalyzer
{
    /// <summary>
    /// Summary description for ScanalyzerConfiguration.
    /// </summary>
    public class ScanalyzerConfiguration : System.Windows.Forms.Form
    {
        //Keeps the message box on top of all other windows.
        private const MessageBoxOptions TopMostMessageBox = (MessageBoxOptions)DefinedValues.MB_TOPMOST;

        /// <summary>
        /// Designer-created controls; besides the layout in InitializeComponent, most of their
        /// Visible and Enabled states are set at run time by UpdateSecurityBoxes and DoLoad.
        /// </summary>
        private System.Windows.Forms.Button OK_Button;
        private System.Windows.Forms.Label CEZ_Label;
        private System.Windows.Forms.TextBox CEZFileText;
        private System.Windows.Forms.Button SetCEZ;
        private System.Windows.Forms.Label Log_Label;
        private System.Windows.Forms.TextBox LogFileText;
        private System.Windows.Forms.Button SetLog;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.CheckBox DebugMode;
        private System.Windows.Forms.Label okButtonLabelText;
        private System.Windows.Forms.CheckBox AdvancedUser;
        private System.Windows.Forms.Label Exception_Label;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.TextBox UnprocessedComputerToken;
        private System.Windows.Forms.Label ComputerIDLabel;
        private System.Windows.Forms.TextBox SecurityKeyValue;
        private System.Windows.Forms.Label SecurityKeyLabel;
        private System.Windows.Forms.CheckBox SecureUserCheckbox;
        private System.Windows.Forms.RichTextBox SecurityText;
        private System.Windows.Forms.CheckBox databaseWarningCheckBox;
        private System.Windows.Forms.CheckBox verboseFWinstallCheckBox;
        private System.Windows.Forms.Button ThrowException;
        private System.Windows.Forms.CheckBox firmWareUpdateWarningCheckBox;
        private CheckBox forceShortFormCheckbox;
        private Label forceShortFormLabel;
        private CheckBox SectorReclaim_CheckBox;
        private Label SectorReclaim_label;
        private CheckBox turnOnFirmwareUpdateErrorChecking_Checkbox;
        private Label firmwareUpdateErrorCheckLable;
        /// <summary>
        /// True once the CEZ path, the log path or the debug box changes; OK_Button_Click reads it
        /// to offer a restart, and the constructor clears it after loading.
        /// </summary>
        private bool dirty;

        /// <summary>
        /// Holds the stored DatabaseWarning value during load so the first CheckedChanged it causes
        /// skips the warning popup; the handler then resets it to false.
        /// </summary>
        private bool freshWindowLoad;
        
        /// <summary>
        /// Incremented on every run of databaseWarningCheckbox_CheckedChanged.
        /// </summary>
        private int passesThroughDatabaseWaring_CheckChanged;

        public ScanalyzerConfiguration()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.ShowInTaskbar = true;
            
            // Loading sets Checked values, which fire handlers such as DebugMode_CheckedChanged
            // that set dirty, so dirty must be cleared after DoLoad and not before.
            DoLoad();
            dirty = false;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose call frees the designer container; a finalizer pass skips
            // it and leaves the base class to its own cleanup.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanalyzerConfiguration));
            this.OK_Button = new System.Windows.Forms.Button();
            this.CEZ_Label = new System.Windows.Forms.Label();
            this.CEZFileText = new System.Windows.Forms.TextBox();
            this.SetCEZ = new System.Windows.Forms.Button();
            this.Log_Label = new System.Windows.Forms.Label();
            this.LogFileText = new System.Windows.Forms.TextBox();
            this.SetLog = new System.Windows.Forms.Button();
            this.DebugMode = new System.Windows.Forms.CheckBox();
            this.okButtonLabelText = new System.Windows.Forms.Label();
            this.AdvancedUser = new System.Windows.Forms.CheckBox();
            this.Exception_Label = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.UnprocessedComputerToken = new System.Windows.Forms.TextBox();
            this.ComputerIDLabel = new System.Windows.Forms.Label();
            this.SecurityKeyValue = new System.Windows.Forms.TextBox();
            this.SecurityKeyLabel = new System.Windows.Forms.Label();
            this.SecureUserCheckbox = new System.Windows.Forms.CheckBox();
            this.SecurityText = new System.Windows.Forms.RichTextBox();
            this.databaseWarningCheckBox = new System.Windows.Forms.CheckBox();
            this.verboseFWinstallCheckBox = new System.Windows.Forms.CheckBox();
            this.ThrowException = new System.Windows.Forms.Button();
            this.firmWareUpdateWarningCheckBox = new System.Windows.Forms.CheckBox();
            this.forceShortFormCheckbox = new System.Windows.Forms.CheckBox();
            this.forceShortFormLabel = new System.Windows.Forms.Label();
            this.SectorReclaim_CheckBox = new System.Windows.Forms.CheckBox();
            this.SectorReclaim_label = new System.Windows.Forms.Label();
            this.turnOnFirmwareUpdateErrorChecking_Checkbox = new System.Windows.Forms.CheckBox();
            this.firmwareUpdateErrorCheckLable = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OK_Button
            // 
            resources.ApplyResources(this.OK_Button, "OK_Button");
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.UseVisualStyleBackColor = true;
            this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
            // 
            // CEZ_Label
            // 
            resources.ApplyResources(this.CEZ_Label, "CEZ_Label");
            this.CEZ_Label.Name = "CEZ_Label";
            // 
            // CEZFileText
            // 
            resources.ApplyResources(this.CEZFileText, "CEZFileText");
            this.CEZFileText.Name = "CEZFileText";
            // 
            // SetCEZ
            // 
            resources.ApplyResources(this.SetCEZ, "SetCEZ");
            this.SetCEZ.Name = "SetCEZ";
            this.SetCEZ.UseVisualStyleBackColor = true;
            this.SetCEZ.Click += new System.EventHandler(this.SetCEZ_Click);
            // 
            // Log_Label
            // 
            resources.ApplyResources(this.Log_Label, "Log_Label");
            this.Log_Label.Name = "Log_Label";
            // 
            // LogFileText
            // 
            resources.ApplyResources(this.LogFileText, "LogFileText");
            this.LogFileText.Name = "LogFileText";
            // 
            // SetLog
            // 
            resources.ApplyResources(this.SetLog, "SetLog");
            this.SetLog.Name = "SetLog";
            this.SetLog.UseVisualStyleBackColor = true;
            this.SetLog.Click += new System.EventHandler(this.SetLog_Click);
            // 
            // DebugMode
            // 
            resources.ApplyResources(this.DebugMode, "DebugMode");
            this.DebugMode.Name = "DebugMode";
            this.DebugMode.UseVisualStyleBackColor = true;
            this.DebugMode.CheckedChanged += new System.EventHandler(this.DebugMode_CheckedChanged);
            // 
            // okButtonLabelText
            // 
            resources.ApplyResources(this.okButtonLabelText, "okButtonLabelText");
            this.okButtonLabelText.Name = "okButtonLabelText";
            // 
            // AdvancedUser
            // 
            resources.ApplyResources(this.AdvancedUser, "AdvancedUser");
            this.AdvancedUser.Name = "AdvancedUser";
            this.AdvancedUser.UseVisualStyleBackColor = true;
            this.AdvancedUser.CheckedChanged += new System.EventHandler(this.AdvancedUser_CheckedChanged);
            // 
            // Exception_Label
            // 
            resources.ApplyResources(this.Exception_Label, "Exception_Label");
            this.Exception_Label.Name = "Exception_Label";
            this.Exception_Label.DoubleClick += new System.EventHandler(this.Exception_Label_DoubleClick);
            // 
            // richTextBox1
            // 
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            // 
            // UnprocessedComputerToken
            // 
            resources.ApplyResources(this.UnprocessedComputerToken, "UnprocessedComputerToken");
            this.UnprocessedComputerToken.Name = "UnprocessedComputerToken";
            this.UnprocessedComputerToken.ReadOnly = true;
            // 
            // ComputerIDLabel
            // 
            resources.ApplyResources(this.ComputerIDLabel, "ComputerIDLabel");
            this.ComputerIDLabel.Name = "ComputerIDLabel";
            this.ComputerIDLabel.Click += new System.EventHandler(this.label4_Click);
            // 
            // SecurityKeyValue
            // 
            resources.ApplyResources(this.SecurityKeyValue, "SecurityKeyValue");
            this.SecurityKeyValue.Name = "SecurityKeyValue";
            this.SecurityKeyValue.TextChanged += new System.EventHandler(this.SecurityKey_TextChanged);
            // 
            // SecurityKeyLabel
            // 
            resources.ApplyResources(this.SecurityKeyLabel, "SecurityKeyLabel");
            this.SecurityKeyLabel.Name = "SecurityKeyLabel";
            // 
            // SecureUserCheckbox
            // 
            resources.ApplyResources(this.SecureUserCheckbox, "SecureUserCheckbox");
            this.SecureUserCheckbox.Name = "SecureUserCheckbox";
            this.SecureUserCheckbox.UseVisualStyleBackColor = true;
            this.SecureUserCheckbox.CheckedChanged += new System.EventHandler(this.SecureUserCheckbox_CheckedChanged);
            // 
            // SecurityText
            // 
            resources.ApplyResources(this.SecurityText, "SecurityText");
            this.SecurityText.Name = "SecurityText";
            this.SecurityText.ReadOnly = true;
            // 
            // databaseWarningCheckBox
            // 
            resources.ApplyResources(this.databaseWarningCheckBox, "databaseWarningCheckBox");
            this.databaseWarningCheckBox.Name = "databaseWarningCheckBox";
            this.databaseWarningCheckBox.UseVisualStyleBackColor = true;
            this.databaseWarningCheckBox.CheckedChanged += new System.EventHandler(this.databaseWarningCheckbox_CheckedChanged);
            // 
            // verboseFWinstallCheckBox
            // 
            resources.ApplyResources(this.verboseFWinstallCheckBox, "verboseFWinstallCheckBox");
            this.verboseFWinstallCheckBox.Name = "verboseFWinstallCheckBox";
            this.verboseFWinstallCheckBox.UseVisualStyleBackColor = true;
            this.verboseFWinstallCheckBox.CheckedChanged += new System.EventHandler(this.verboseFWinstallCheckBox_CheckedChanged);
            // 
            // ThrowException
            // 
            resources.ApplyResources(this.ThrowException, "ThrowException");
            this.ThrowException.Name = "ThrowException";
            this.ThrowException.UseVisualStyleBackColor = true;
            this.ThrowException.Click += new System.EventHandler(this.ThrowException_Click);
            // 
            // firmWareUpdateWarningCheckBox
            // 
            resources.ApplyResources(this.firmWareUpdateWarningCheckBox, "firmWareUpdateWarningCheckBox");
            this.firmWareUpdateWarningCheckBox.Name = "firmWareUpdateWarningCheckBox";
            this.firmWareUpdateWarningCheckBox.UseVisualStyleBackColor = true;
            this.firmWareUpdateWarningCheckBox.CheckedChanged += new System.EventHandler(this.firmwareUpdateWarningCheckBox_CheckedChanged);
            // 
            // forceShortFormCheckbox
            // 
            resources.ApplyResources(this.forceShortFormCheckbox, "forceShortFormCheckbox");
            this.forceShortFormCheckbox.Name = "forceShortFormCheckbox";
            this.forceShortFormCheckbox.UseVisualStyleBackColor = true;
            this.forceShortFormCheckbox.CheckedChanged += new System.EventHandler(this.forcedShortFormatCommunications);
            // 
            // forceShortFormLabel
            // 
            resources.ApplyResources(this.forceShortFormLabel, "forceShortFormLabel");
            this.forceShortFormLabel.ForeColor = System.Drawing.Color.MediumSeaGreen;
            this.forceShortFormLabel.Name = "forceShortFormLabel";
            // 
            // SectorReclaim_CheckBox
            // 
            resources.ApplyResources(this.SectorReclaim_CheckBox, "SectorReclaim_CheckBox");
            this.SectorReclaim_CheckBox.Name = "SectorReclaim_CheckBox";
            this.SectorReclaim_CheckBox.UseVisualStyleBackColor = true;
            this.SectorReclaim_CheckBox.CheckedChanged += new System.EventHandler(this.SectorReclaim_CheckBox_CheckedChanged);
            // 
            // SectorReclaim_label
            // 
            resources.ApplyResources(this.SectorReclaim_label, "SectorReclaim_label");
            this.SectorReclaim_label.ForeColor = System.Drawing.Color.MediumSeaGreen;
            this.SectorReclaim_label.Name = "SectorReclaim_label";
            // 
            // turnOnFirmwareUpdateErrorChecking_Checkbox
            // 
            resources.ApplyResources(this.turnOnFirmwareUpdateErrorChecking_Checkbox, "turnOnFirmwareUpdateErrorChecking_Checkbox");
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.Name = "turnOnFirmwareUpdateErrorChecking_Checkbox";
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.UseVisualStyleBackColor = true;
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.Enabled = false;
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.Visible = false;
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.CheckedChanged += new System.EventHandler(this.turnOnFirmwareUpdateErrorChecking_CheckedChanged);
            // 
            // firmwareUpdateErrorCheckLable
            // 
            resources.ApplyResources(this.firmwareUpdateErrorCheckLable, "firmwareUpdateErrorCheckLable");
            this.firmwareUpdateErrorCheckLable.ForeColor = System.Drawing.Color.Red;
            this.firmwareUpdateErrorCheckLable.Name = "firmwareUpdateErrorCheckLable";
            this.firmwareUpdateErrorCheckLable.Visible = false;
            // 
            // ScanalyzerConfiguration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.firmwareUpdateErrorCheckLable);
            this.Controls.Add(this.turnOnFirmwareUpdateErrorChecking_Checkbox);
            this.Controls.Add(this.SectorReclaim_label);
            this.Controls.Add(this.SectorReclaim_CheckBox);
            this.Controls.Add(this.forceShortFormLabel);
            this.Controls.Add(this.forceShortFormCheckbox);
            this.Controls.Add(this.firmWareUpdateWarningCheckBox);
            this.Controls.Add(this.verboseFWinstallCheckBox);
            this.Controls.Add(this.databaseWarningCheckBox);
            this.Controls.Add(this.ThrowException);
            this.Controls.Add(this.SecurityText);
            this.Controls.Add(this.SecureUserCheckbox);
            this.Controls.Add(this.SecurityKeyLabel);
            this.Controls.Add(this.SecurityKeyValue);
            this.Controls.Add(this.ComputerIDLabel);
            this.Controls.Add(this.UnprocessedComputerToken);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.Exception_Label);
            this.Controls.Add(this.AdvancedUser);
            this.Controls.Add(this.okButtonLabelText);
            this.Controls.Add(this.DebugMode);
            this.Controls.Add(this.SetLog);
            this.Controls.Add(this.LogFileText);
            this.Controls.Add(this.Log_Label);
            this.Controls.Add(this.SetCEZ);
            this.Controls.Add(this.CEZFileText);
            this.Controls.Add(this.CEZ_Label);
            this.Controls.Add(this.OK_Button);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanalyzerConfiguration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScanalyzerConfiguration_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Returns whatever the key box holds now: DoLoad fills it from
        /// SecurityHandler.SecurityKeyTextValueInRegistry, but the user may have edited it since.
        /// </summary>
        public string GetCurrentRegistrySecurityKeyValue()
        {
            return this.SecurityKeyValue.Text;

        }

        /// <summary>
        /// Reads the box even while it is hidden; it is only shown and loaded from "ForceShortForm"
        /// when SecurityHandler.IsValidKey succeeds.
        /// </summary>
        public Boolean ForcedShortFormCommunications()
        {
            return this.forceShortFormCheckbox.Checked;

        }

        /// <summary>
        /// Reads the "FileBase" store for the two paths and the default store for the flags, each
        /// flag defaulting to false when absent.
        /// </summary>
        private void DoLoad()
        {
            using (DataSaver ds = new DataSaver("FileBase"))
            {
                CEZFileText.Text = ds.GetString("CEZ", "");
                LogFileText.Text = ds.GetString("LogFile", "");
            }

            using (DataSaver ds = new DataSaver())
            {
                // Setting AdvancedUser here raises AdvancedUser_CheckedChanged if the value
                // changes, which already runs UpdateSecurityBoxes once during load.
                DebugMode.Checked = ds.SetOrGetBool("EnableDebugMode", false);
                AdvancedUser.Checked = ds.SetOrGetBool("AdvancedUser", false);
                verboseFWinstallCheckBox.Checked = ds.SetOrGetBool("VerboseFirmwareInstall", false);
                firmWareUpdateWarningCheckBox.Checked = ds.SetOrGetBool("FirmwareUpdateWarning", false);
                forceShortFormCheckbox.Visible=false;
                forceShortFormLabel.Visible = false;
                SectorReclaim_CheckBox.Checked = ds.SetOrGetBool("SectorReclaimOff", false);
                this.turnOnFirmwareUpdateErrorChecking_Checkbox.Checked = ds.SetOrGetBool("CheckFirmwareUpdateForErrors", false);
                // Copies the stored error-check flag into the static PortHandler field at load, so
                // the setting applies whether or not the user touches the box.
                PortHandler.fwu_CheckForNegativeResponses = this.turnOnFirmwareUpdateErrorChecking_Checkbox.Checked;


                // Sector-reclaim visibility follows the advanced-user box; UpdateSecurityBoxes
                // below may set it again when the key is valid.
                Boolean enableSectorReclaim = this.AdvancedUser.Checked;
                this.SectorReclaim_CheckBox.Visible = enableSectorReclaim;
                this.SectorReclaim_label.Visible = enableSectorReclaim;



                 if (SecurityHandler.IsValidKey())
                 {
                     // UpdateSecurityBoxes hides the short-form controls, so they must be shown
                     // again after this call and not before it.
                     UpdateSecurityBoxes();
                     forceShortFormCheckbox.Visible = true;
                     forceShortFormLabel.Visible = true;
                     forceShortFormCheckbox.Checked = ds.SetOrGetBool("ForceShortForm", false);
                 }
                 // Example: stored true turns the box from false to true and fires its handler
                 // with freshWindowLoad true, so no popup appears; stored false causes no change
                 // and no event, and the flag stays false.
                 freshWindowLoad = ds.SetOrGetBool("DatabaseWarning", false);
                 this.databaseWarningCheckBox.Checked = freshWindowLoad;
                 // Assigning the text raises SecurityKey_TextChanged when it differs from the
                 // current text, which re-evaluates the key and calls UpdateSecurityBoxes.
                 SecurityKeyValue.Text = SecurityHandler.SecurityKeyTextValueInRegistry;
            }


        }
        /// <summary>
        /// Runs on FormClosed and saves only the two paths and four flags; every other setting was
        /// already written by its own CheckedChanged handler.
        /// </summary>
        private void DoSave()
        {
            using (DataSaver ds = new DataSaver("FileBase"))
            {
                ds.SetString("CEZ", CEZFileText.Text);
                ds.SetString("LogFile", LogFileText.Text);
            }

            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("EnableDebugMode", DebugMode.Checked);
                ds.SetBool("AdvancedUser", AdvancedUser.Checked);
                ds.SetBool("VerboseFirmwareInstall", this.verboseFWinstallCheckBox.Checked);
                ds.SetBool("FirmwareUpdateWarning", this.firmWareUpdateWarningCheckBox.Checked);
            }

            UpdateSecurityBoxes();
        }

        /// <summary>
        /// First hides a fixed group of controls, then three branches show them by tier: not
        /// advanced hides all key and file settings; advanced without secure status shows key
        /// entry, the computer token and sector reclaim; advanced with secure status also shows
        /// paths, debug, warnings and firmware options.
        /// </summary>
        private void UpdateSecurityBoxes()
        {
            // The computer token is refreshed on every call, so it stays current after the key
            // changes.
            UnprocessedComputerToken.Text = SecurityHandler.GetUnprocessedComputerToken();
            this.ThrowException.Enabled = false;
            this.ThrowException.Visible = false;
            this.databaseWarningCheckBox.Visible = true;
            this.verboseFWinstallCheckBox.Enabled = false;
            this.verboseFWinstallCheckBox.Visible=false;
            this.firmWareUpdateWarningCheckBox.Enabled = false;
            this.firmWareUpdateWarningCheckBox.Visible=false;
            this.firmwareUpdateErrorCheckLable.Enabled = false;
            this.firmwareUpdateErrorCheckLable.Visible = false;
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.Enabled = false;
            this.turnOnFirmwareUpdateErrorChecking_Checkbox.Visible = false;
            this.forceShortFormCheckbox.Visible = false;
            this.forceShortFormLabel.Visible = false;
            this.SectorReclaim_CheckBox.Visible = false;
            this.SectorReclaim_label.Visible = false;

            // Visibility for the advanced and secure tiers is set from here on, after the shared
            // hiding above.
            if (AdvancedUser.Checked == true)
            {
              
                SecurityText.Enabled = true;
                SecurityText.Visible = true;

                SecurityKeyValue.Enabled = true;
                SecurityKeyValue.Visible = true;

                SecurityKeyLabel.Enabled = true;
                SecurityKeyLabel.Visible = true;

                SecurityText.Enabled = false;
                SecurityText.Visible = false;

                SecureUserCheckbox.Visible = false;

                UnprocessedComputerToken.Enabled = true;
                UnprocessedComputerToken.Visible = true;

                ComputerIDLabel.Enabled = true;
                ComputerIDLabel.Visible = true;

                this.verboseFWinstallCheckBox.Enabled = false;
                this.verboseFWinstallCheckBox.Visible = false;
                SectorReclaim_CheckBox.Visible = true;
                SectorReclaim_label.Visible = true;

                // Secure status lives in SecurityHandler and can be cleared by
                // SecurityKey_TextChanged or by unchecking SecureUserCheckbox.
                if (SecurityHandler.userHasSecureStatus == true)
                {

                    SecureUserCheckbox.Enabled = false;
                    SecureUserCheckbox.Visible = true;


                    // An empty stored key leaves the typed text as it is; a non-empty one replaces
                    // it, which can raise SecurityKey_TextChanged again.
                    if (SecurityHandler.SecurityKeyTextValueInRegistry != "")
                    {
                        SecurityKeyValue.Text = SecurityHandler.SecurityKeyTextValueInRegistry;
                    }


                    // Setting Checked raises SecureUserCheckbox_CheckedChanged when the value
                    // changes, which writes the same value back to SecurityHandler.
                    SecureUserCheckbox.Checked = SecurityHandler.SecurityLevelInRegistry;
                    SecureUserCheckbox.Visible = true;
                    SecureUserCheckbox.Enabled = true;

                    SecurityText.Enabled = true;
                    SecurityText.Visible = true;

                    this.verboseFWinstallCheckBox.Enabled = true;
                    this.verboseFWinstallCheckBox.Visible = true;

                    this.firmWareUpdateWarningCheckBox.Enabled = true;
                    this.firmWareUpdateWarningCheckBox.Visible=true;

                    this.firmwareUpdateErrorCheckLable.Enabled = true;
                    this.firmwareUpdateErrorCheckLable.Visible = true;

                    this.turnOnFirmwareUpdateErrorChecking_Checkbox.Enabled = true;
                    this.turnOnFirmwareUpdateErrorChecking_Checkbox.Visible = true;
                    this.forceShortFormCheckbox.Visible = true;
                    this.forceShortFormLabel.Visible = true;


                    CEZ_Label.Enabled = true;
                    CEZ_Label.Visible = true;

                    Log_Label.Visible = true;
                    Log_Label.Enabled = true;

                    CEZFileText.Visible = true;
                    CEZFileText.Enabled = true;

                    LogFileText.Enabled = true;
                    LogFileText.Visible = true;

                    SetCEZ.Enabled = true;
                    SetCEZ.Visible = true;

                    SetLog.Enabled = true;
                    SetLog.Visible = true;

                    DebugMode.Enabled = true;
                    DebugMode.Visible = true;

                    Exception_Label.Enabled = true;
                    Exception_Label.Visible = true;

                    databaseWarningCheckBox.Enabled = true;
                    databaseWarningCheckBox.Visible = true;

                    this.verboseFWinstallCheckBox.Enabled = true;
                    this.verboseFWinstallCheckBox.Visible = true;

                }
                else
                {
                    SecureUserCheckbox.Enabled = false;
                    SecureUserCheckbox.Visible = false;
                    SecureUserCheckbox.Checked = SecurityHandler.SecurityLevelInRegistry;
                    // If the box was checked, this change raises
                    // SecureUserCheckbox_CheckedChanged, which writes false to
                    // SecurityLevelInRegistry and clears userHasSecureStatus.
                    SecureUserCheckbox.Checked = false;


                    CEZ_Label.Enabled = false;
                    CEZ_Label.Visible = false;

                    Log_Label.Visible = false;
                    Log_Label.Enabled = false;

                    CEZFileText.Visible = false;
                    CEZFileText.Enabled = false;

                    LogFileText.Enabled = false;
                    LogFileText.Visible = false;

                    SetCEZ.Enabled = false;
                    SetCEZ.Visible = false;

                    SetLog.Enabled = false;
                    SetLog.Visible = false;

                    DebugMode.Enabled = false;
                    DebugMode.Visible = false;

                    databaseWarningCheckBox.Enabled = false;
                    databaseWarningCheckBox.Visible = false;

                    Exception_Label.Enabled = false;
                    Exception_Label.Visible = false;
                }

            }
            else
            {
                
                SecurityText.Enabled = false;
                SecurityText.Visible = false;

                SecurityKeyValue.Enabled = false;
                SecurityKeyValue.Visible = false;

                SecurityKeyLabel.Enabled = false;
                SecurityKeyLabel.Visible = false;

                UnprocessedComputerToken.Enabled = false;
                UnprocessedComputerToken.Visible = false;

                ComputerIDLabel.Enabled = false;
                ComputerIDLabel.Visible = false;





                SecureUserCheckbox.Enabled = false;
                // As in the branch above, clearing a checked box here runs
                // SecureUserCheckbox_CheckedChanged and drops the stored security level and secure
                // status.
                SecureUserCheckbox.Checked = false;
                SecureUserCheckbox.Visible = false;

                CEZ_Label.Enabled = false;
                CEZ_Label.Visible = false;

                Log_Label.Visible = false;
                Log_Label.Enabled = false;

                CEZFileText.Visible = false;
                CEZFileText.Enabled = false;

                LogFileText.Enabled = false;
                LogFileText.Visible = false;

                SetCEZ.Enabled = false;
                SetCEZ.Visible = false;

                SetLog.Enabled = false;
                SetLog.Visible = false;

                DebugMode.Enabled = false;
                DebugMode.Visible = false;

                Exception_Label.Enabled = false;
                Exception_Label.Visible = false;

                databaseWarningCheckBox.Enabled = false;
                databaseWarningCheckBox.Visible = false;


                this.verboseFWinstallCheckBox.Enabled = false;
                this.verboseFWinstallCheckBox.Visible = false;
            }
        }

        

        /// <summary>
        /// Only path and debug-mode changes set dirty; toggles that are saved immediately never
        /// prompt a restart.
        /// </summary>
        private void OK_Button_Click(object sender, System.EventArgs e)
        {
            if (dirty)
            {


                if (DialogResult.Yes == MessageBox.Show("Would you like to restart Scanalyzer now?", "Scanalyzer needs to restart for changes to take effect.", MessageBoxButtons.YesNo))
                {
                    // Application.Restart closes the forms and starts a new instance, so the lines
                    // after it may not matter when the user agrees.
                    Application.Restart();
                }

            }
            // Setting DialogResult on a form shown with ShowDialog closes it, which raises
            // FormClosed and so DoSave.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Lets the user pick a .CEZ file, starting in the folder of the current path when it has
        /// one.
        /// </summary>
        private void SetCEZ_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "CEZ Files (*.CEZ)|*.CEZ";
            string str = CEZFileText.Text;
            // Example: "C:\data\a.CEZ" gives "C:\data" as the start folder; a path with no
            // backslash, or an empty one, gives -1, and the dialog keeps its default folder.
            int lastSlash = str.LastIndexOf("\\");
            if (lastSlash >= 0)
            {
                ofd.InitialDirectory = (str.Substring(0, lastSlash));
            }


            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Choosing the same file again leaves dirty unchanged, so no restart is offered.
                if (CEZFileText.Text.CompareTo(ofd.FileName) != 0)
                {
                    dirty = true;
                    CEZFileText.Text = ofd.FileName;
                }
            }
        }


        /// <summary>
        /// Picks a folder and always names the log "Log.log" inside it.
        /// </summary>
        private void SetLog_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            string logfilename = LogFileText.Text;
            // Example: "C:\logs\Log.log" cuts to "C:\logs" as the folder shown at first; text with
            // no backslash is passed on unchanged.
            int lastSlash = logfilename.LastIndexOf("\\");
            if (lastSlash >= 0)
            {
                logfilename = logfilename.Substring(0, lastSlash);
            }
            fbd.SelectedPath = (logfilename);

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                string newLogFileName = "";
                // A root path such as "C:\" already ends in a backslash and becomes "C:\Log.log";
                // "D:\out" becomes "D:\out\Log.log".
                if (fbd.SelectedPath.EndsWith("\\"))
                {
                    newLogFileName = fbd.SelectedPath + "Log.log";
                }
                else
                {
                    newLogFileName = fbd.SelectedPath + "\\Log.log";
                }
                if (LogFileText.Text.CompareTo(newLogFileName) != 0)
                {
                    LogFileText.Text = newLogFileName;
                    dirty = true;
                }
            }

        }

        /// <summary>
        /// Saving on close covers both OK and closing the window, since both raise FormClosed.
        /// </summary>
        private void ScanalyzerConfiguration_FormClosed(object sender, FormClosedEventArgs e)
        {
            DoSave();
        }

        private void label4_Click(object sender, EventArgs e)
        {
            // Opens the system's default mail handler through a mailto URI with a subject and body
            // filled in, for requesting a security key.
            System.Diagnostics.Process.Start("mailto:ScanalyzerSupport@vendor.example?subject=Scanalyzer Security Key Request&body=Scanalyzer Security Key Request.");
        }

        private void AdvancedUser_CheckedChanged(object sender, EventArgs e)
        {

            // Re-runs the tier logic so the controls follow the box as soon as it changes.
            UpdateSecurityBoxes();
        }

        /// <summary>
        /// Keeps SecurityHandler in step with the key box, then refreshes visibility.
        /// </summary>
        private void SecurityKey_TextChanged(object sender, EventArgs e)
        {
            // Case 1: a key typed while none is stored is saved, and secure level is set only if
            // the key validates.
            if (SecurityKeyValue.Text != null && SecurityKeyValue.Text != "" && SecurityHandler.SecurityKeyTextValueInRegistry == "")
            {
                SecurityHandler.SecurityKeyTextValueInRegistry = SecurityKeyValue.Text;
                if (SecurityHandler.IsValidKey())
                {
                    SecurityHandler.SecurityLevelInRegistry = true;
                }
            }
            else if (SecurityKeyValue.Text == "" && SecurityHandler.SecurityKeyTextValueInRegistry != "")
            {
                // Case 2: emptying the box while a key is stored clears the key, the security
                // level and secure status, and revalidates so SecurityHandler reflects the empty
                // key.
                SecurityHandler.SecurityKeyTextValueInRegistry = SecurityKeyValue.Text;
                SecurityHandler.SecurityLevelInRegistry = false;
                SecurityHandler.userHasSecureStatus = false;
                SecurityHandler.IsValidKey();
            }
            else if (SecurityHandler.IsValidKey())
            {
                SecurityHandler.SecurityLevelInRegistry = true;

            }
            else
            {
                SecurityHandler.SecurityLevelInRegistry = false;

            }


            UpdateSecurityBoxes();
        }

        private void DebugMode_CheckedChanged(object sender, EventArgs e)
        {


            // Debug mode is saved only by DoSave on close, and any toggle marks the form as
            // needing a restart.
            dirty = true;

        }

        /// <summary>
        /// Double-clicking the exception label reveals the test button only for users with secure
        /// status and hides it for everyone else.
        /// </summary>
        private void Exception_Label_DoubleClick(object sender, EventArgs e)
        {
            if (SecurityHandler.userHasSecureStatus == true)
            {
                ThrowException.Enabled = true;
                ThrowException.Visible = true;
            }
            else
            {
                ThrowException.Enabled = false;
                ThrowException.Visible = false;
            }




        }
        private void ThrowException_Click(object sender, EventArgs e)
        {
            // The button only shows a message box.
            MessageBox.Show("The exception has been thrown from Scanalyzer Configuration form!");
        }

        private void SecureUserCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the box state straight to SecurityHandler; unchecking also drops secure
            // status, which UpdateSecurityBoxes reads on its next run.
            SecurityHandler.SecurityLevelInRegistry = SecureUserCheckbox.Checked;

            if (SecureUserCheckbox.Checked == false)
            {
                SecurityHandler.userHasSecureStatus = false;
            }

        }

        private void databaseWarningCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Saved immediately, not in DoSave, so the value persists even if the form is never
            // closed normally.
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("DatabaseWarning", this.databaseWarningCheckBox.Checked);
                // The popup appears only when the user turns the box on, not during load when
                // freshWindowLoad is still true.
                if (freshWindowLoad == false)
                {
                    if (databaseWarningCheckBox.Checked == true)
                    {
                        // TopMostMessageBox keeps the popup above other windows.
                        MessageBox.Show("The database out of date warnings are now turned off.  You will not receive database warnings until it’s turned back on! This setting is here for the FRS software group because they normally work ahead of the Scanalyzer database release schedule.  If you are not a FRS developer please turn this back on.  It’s here for your benefit to ensure the database is kept up to date.", "Scanalyzer Database Warnings Turned OFF!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMostMessageBox);
                    }
                }

            }
            // Cleared after the first call, so every later toggle by the user shows the popup when
            // turned on.
            this.freshWindowLoad = false;
            this.passesThroughDatabaseWaring_CheckChanged += 1;
        }

        /// <summary>
        /// Saved at once here and again by DoSave on close, both with the same key and box.
        /// </summary>
        private void verboseFWinstallCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("VerboseFirmwareInstall", this.verboseFWinstallCheckBox.Checked);
            }
        }

        /// <summary>
        /// Saved at once here and again by DoSave on close, both with the same key and box.
        /// </summary>
        private void firmwareUpdateWarningCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("FirmwareUpdateWarning", this.firmWareUpdateWarningCheckBox.Checked);
            }
        }
        /// <summary>
        /// Persists the short-form flag immediately; ForcedShortFormCommunications reads the same
        /// box for callers.
        /// </summary>
        private void forcedShortFormatCommunications(object sender, EventArgs e)
        {
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("ForceShortForm", this.forceShortFormCheckbox.Checked);
            }
        }
        /// <summary>
        /// Persisted immediately under "SectorReclaimOff", so checked stores true.
        /// </summary>
        private void SectorReclaim_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("SectorReclaimOff", this.SectorReclaim_CheckBox.Checked);
            }
        }

        /// <summary>
        /// Saves the flag and updates PortHandler's static field together, matching what DoLoad
        /// does at startup.
        /// </summary>
        private void turnOnFirmwareUpdateErrorChecking_CheckedChanged(object sender, EventArgs e)
        {
            using (DataSaver ds = new DataSaver())
            {
                ds.SetBool("CheckFirmwareUpdateForErrors", this.turnOnFirmwareUpdateErrorChecking_Checkbox.Checked);
                PortHandler.fwu_CheckForNegativeResponses = this.turnOnFirmwareUpdateErrorChecking_Checkbox.Checked;
            }
        }

       
    }   
}
