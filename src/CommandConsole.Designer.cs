namespace Scanalyzer
{
    partial class CommandConsole
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandConsole));
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.commandConsoleButtonContainer = new System.Windows.Forms.FlowLayoutPanel();
            this.SaveToFile = new System.Windows.Forms.Button();
            this.ClearScreen = new System.Windows.Forms.Button();
            this.GetVersion = new System.Windows.Forms.Button();
            this.GetEventLog = new System.Windows.Forms.Button();
            this.GetRawEventLog = new System.Windows.Forms.Button();
            this.GetStatistics = new System.Windows.Forms.Button();
            this.GetEnhancedStatistics = new System.Windows.Forms.Button();
            this.GetEnhancedEventLog = new System.Windows.Forms.Button();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.CommandDropDown = new System.Windows.Forms.ComboBox();
            this.SendCmd = new System.Windows.Forms.Button();
            this.ConsoleText = new System.Windows.Forms.RichTextBox();
            this.CommandText = new System.Windows.Forms.ToolTip(this.components);
            this.ButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statisticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CommandConsoleFileMenuStrip = new System.Windows.Forms.MenuStrip();
            this.enterHostPortModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advancedOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.commandConsoleButtonContainer.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.CommandConsoleFileMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.commandConsoleButtonContainer);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // commandConsoleButtonContainer
            // 
            resources.ApplyResources(this.commandConsoleButtonContainer, "commandConsoleButtonContainer");
            this.commandConsoleButtonContainer.Controls.Add(this.SaveToFile);
            this.commandConsoleButtonContainer.Controls.Add(this.ClearScreen);
            this.commandConsoleButtonContainer.Controls.Add(this.GetVersion);
            this.commandConsoleButtonContainer.Controls.Add(this.GetEventLog);
            this.commandConsoleButtonContainer.Controls.Add(this.GetRawEventLog);
            this.commandConsoleButtonContainer.Controls.Add(this.GetStatistics);
            this.commandConsoleButtonContainer.Controls.Add(this.GetEnhancedStatistics);
            this.commandConsoleButtonContainer.Controls.Add(this.GetEnhancedEventLog);
            this.commandConsoleButtonContainer.Name = "commandConsoleButtonContainer";
            // 
            // SaveToFile
            // 
            resources.ApplyResources(this.SaveToFile, "SaveToFile");
            this.SaveToFile.Name = "SaveToFile";
            this.SaveToFile.UseVisualStyleBackColor = true;
            this.SaveToFile.Click += new System.EventHandler(this.SaveToFile_Click);
            // 
            // ClearScreen
            // 
            resources.ApplyResources(this.ClearScreen, "ClearScreen");
            this.ClearScreen.Name = "ClearScreen";
            this.ClearScreen.UseVisualStyleBackColor = true;
            this.ClearScreen.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // GetVersion
            // 
            resources.ApplyResources(this.GetVersion, "GetVersion");
            this.GetVersion.Name = "GetVersion";
            this.GetVersion.UseVisualStyleBackColor = true;
            this.GetVersion.Click += new System.EventHandler(this.button1_Click);
            // 
            // GetEventLog
            // 
            resources.ApplyResources(this.GetEventLog, "GetEventLog");
            this.GetEventLog.Name = "GetEventLog";
            this.GetEventLog.UseVisualStyleBackColor = true;
            this.GetEventLog.Click += new System.EventHandler(this.GetEventLog_Click);
            // 
            // GetRawEventLog
            // 
            resources.ApplyResources(this.GetRawEventLog, "GetRawEventLog");
            this.GetRawEventLog.Name = "GetRawEventLog";
            this.GetRawEventLog.UseVisualStyleBackColor = true;
            this.GetRawEventLog.Click += new System.EventHandler(this.GetEventLog_Click2);
            //
            // GetStatistics
            // 
            resources.ApplyResources(this.GetStatistics, "GetStatistics");
            this.GetStatistics.Name = "GetStatistics";
            this.GetStatistics.UseVisualStyleBackColor = true;
            this.GetStatistics.Click += new System.EventHandler(this.GetStatistics_Click);
            //
            // GetEnhancedStatistics
            // 
            resources.ApplyResources(this.GetEnhancedStatistics, "GetEnhancedStatistics");
            this.GetEnhancedStatistics.Name = "GetEnhancedStatistics";
            this.GetEnhancedStatistics.UseVisualStyleBackColor = true;
            this.GetEnhancedStatistics.Click += new System.EventHandler(this.GetEnhancedStatsLog_Click);
            //
            // GetEnhancedEventLog
            // 
            resources.ApplyResources(this.GetEnhancedEventLog, "GetEnhancedEventLog");
            this.GetEnhancedEventLog.Name = "GetEnhancedEventLog";
            this.GetEnhancedEventLog.UseVisualStyleBackColor = true;
            this.GetEnhancedEventLog.Click += new System.EventHandler(this.GetEnhancedEventLog_Click);

            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.ConsoleText);
            // 
            // splitContainer3
            // 
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.CommandDropDown);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.SendCmd);
            // 
            // CommandDropDown
            // 
            this.CommandDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.CommandDropDown, "CommandDropDown");
            this.CommandDropDown.Name = "CommandDropDown";
            this.CommandDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CommandDropDown_KeyPress);
            // 
            // SendCmd
            // 
            resources.ApplyResources(this.SendCmd, "SendCmd");
            this.SendCmd.Name = "SendCmd";
            this.SendCmd.UseVisualStyleBackColor = true;
            this.SendCmd.Click += new System.EventHandler(this.SendCmd_Click_1);
            // 
            // ConsoleText
            // 
            this.ConsoleText.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.ConsoleText, "ConsoleText");
            this.ConsoleText.ForeColor = System.Drawing.Color.White;
            this.ConsoleText.Name = "ConsoleText";
            this.ConsoleText.ReadOnly = true;
            // 
            // CommandText
            // 
            this.CommandText.IsBalloon = true;
            this.CommandText.ToolTipTitle = "Send Command Text:";
            // 
            // ButtonToolTip
            // 
            this.ButtonToolTip.IsBalloon = true;
            this.ButtonToolTip.ToolTipTitle = "Custom Buttons:";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToFileToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // saveToFileToolStripMenuItem
            // 
            this.saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
            resources.ApplyResources(this.saveToFileToolStripMenuItem, "saveToFileToolStripMenuItem");
            this.saveToFileToolStripMenuItem.Click += new System.EventHandler(this.saveToFileToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statisticsToolStripMenuItem,
            this.buttonsToolStripMenuItem});
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            resources.ApplyResources(this.configurationToolStripMenuItem, "configurationToolStripMenuItem");
            // 
            // statisticsToolStripMenuItem
            // 
            this.statisticsToolStripMenuItem.Name = "statisticsToolStripMenuItem";
            resources.ApplyResources(this.statisticsToolStripMenuItem, "statisticsToolStripMenuItem");
            this.statisticsToolStripMenuItem.Click += new System.EventHandler(this.statisticsToolStripMenuItem_Click);
            // 
            // buttonsToolStripMenuItem
            // 
            this.buttonsToolStripMenuItem.Name = "buttonsToolStripMenuItem";
            resources.ApplyResources(this.buttonsToolStripMenuItem, "buttonsToolStripMenuItem");
            this.buttonsToolStripMenuItem.Click += new System.EventHandler(this.buttonsToolStripMenuItem_Click);
            // 
            // CommandConsoleFileMenuStrip
            // 
            this.CommandConsoleFileMenuStrip.AllowMerge = false;
            this.CommandConsoleFileMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.CommandConsoleFileMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.configurationToolStripMenuItem,
            this.enterHostPortModeToolStripMenuItem,
            this.advancedOptionsToolStripMenuItem});
            resources.ApplyResources(this.CommandConsoleFileMenuStrip, "CommandConsoleFileMenuStrip");
            this.CommandConsoleFileMenuStrip.Name = "CommandConsoleFileMenuStrip";
            // 
            // enterHostPortModeToolStripMenuItem
            // 
            resources.ApplyResources(this.enterHostPortModeToolStripMenuItem, "enterHostPortModeToolStripMenuItem");
            this.enterHostPortModeToolStripMenuItem.Name = "enterHostPortModeToolStripMenuItem";
            this.enterHostPortModeToolStripMenuItem.Click += new System.EventHandler(this.enterHostPortModeToolStripMenuItem_Click);
            // 
            // advancedOptionsToolStripMenuItem
            // 
            this.advancedOptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.timeoutsToolStripMenuItem});
            resources.ApplyResources(this.advancedOptionsToolStripMenuItem, "advancedOptionsToolStripMenuItem");
            this.advancedOptionsToolStripMenuItem.Name = "advancedOptionsToolStripMenuItem";
            // 
            // timeoutsToolStripMenuItem
            // 
            this.timeoutsToolStripMenuItem.Name = "timeoutsToolStripMenuItem";
            resources.ApplyResources(this.timeoutsToolStripMenuItem, "timeoutsToolStripMenuItem");
            this.timeoutsToolStripMenuItem.Click += new System.EventHandler(this.timeoutsToolStripMenuItem_Click);
            // 
            // CommandConsole
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.CommandConsoleFileMenuStrip);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this.CommandConsoleFileMenuStrip;
            this.Name = "CommandConsole";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommandConsole_FormClosing);
            this.Load += new System.EventHandler(this.CommandConsole_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.commandConsoleButtonContainer.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.CommandConsoleFileMenuStrip.ResumeLayout(false);
            this.CommandConsoleFileMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.FlowLayoutPanel commandConsoleButtonContainer;
        private System.Windows.Forms.Button ClearScreen;
        private System.Windows.Forms.Button GetVersion;
        private System.Windows.Forms.Button GetEventLog;
        private System.Windows.Forms.Button GetStatistics;
        private System.Windows.Forms.Button SaveToFile;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.Button SendCmd;
        private System.Windows.Forms.RichTextBox ConsoleText;
        private System.Windows.Forms.ComboBox CommandDropDown;
        private System.Windows.Forms.ToolTip CommandText;
        private System.Windows.Forms.ToolTip ButtonToolTip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statisticsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buttonsToolStripMenuItem;
        private System.Windows.Forms.MenuStrip CommandConsoleFileMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem advancedOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeoutsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enterHostPortModeToolStripMenuItem;
        private System.Windows.Forms.Button GetRawEventLog;
        private System.Windows.Forms.Button GetEnhancedStatistics;
        private System.Windows.Forms.Button GetEnhancedEventLog;
    }
}
