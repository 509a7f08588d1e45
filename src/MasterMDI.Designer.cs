namespace Scanalyzer
{
    partial class MasterMDI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterMDI));
            this.mainScanalyzerMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToScannerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recoverBootloaderScannerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConfigurationManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageFeatureKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeInterfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandConsoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateScannerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugLoggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portCommsViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.securityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setComPortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendErrorReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versionToolStripMenuItem_AboutScanalyzer = new System.Windows.Forms.ToolStripMenuItem();
            this.versionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip2 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainScanalyzerMenuStrip.SuspendLayout();
            this.statusStrip2.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainScanalyzerMenuStrip
            // 
            this.mainScanalyzerMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.mainScanalyzerMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.securityToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.mainScanalyzerMenuStrip, "mainScanalyzerMenuStrip");
            this.mainScanalyzerMenuStrip.Name = "mainScanalyzerMenuStrip";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToScannerToolStripMenuItem,
            this.recoverBootloaderScannerToolStripMenuItem,
            this.ConfigurationManagerToolStripMenuItem,
            this.manageFeatureKeyToolStripMenuItem,
            this.changeInterfaceToolStripMenuItem,
            this.commandConsoleToolStripMenuItem,
            this.updateScannerToolStripMenuItem,
            this.debugLoggingToolStripMenuItem,
            this.portCommsViewerToolStripMenuItem,
            this.logViewerToolStripMenuItem,
            this.exitToolStripMenuItem});
            resources.ApplyResources(this.fileMenu, "fileMenu");
            this.fileMenu.Name = "fileMenu";
            // 
            // connectToScannerToolStripMenuItem
            // 
            this.connectToScannerToolStripMenuItem.Name = "connectToScannerToolStripMenuItem";
            resources.ApplyResources(this.connectToScannerToolStripMenuItem, "connectToScannerToolStripMenuItem");
            this.connectToScannerToolStripMenuItem.Click += new System.EventHandler(this.connectToScannerToolStripMenuItem_Click);
            // 
            // recoverBootloaderScannerToolStripMenuItem
            // 
            this.recoverBootloaderScannerToolStripMenuItem.Name = "recoverBootloaderScannerToolStripMenuItem";
            resources.ApplyResources(this.recoverBootloaderScannerToolStripMenuItem, "recoverBootloaderScannerToolStripMenuItem");
            this.recoverBootloaderScannerToolStripMenuItem.Click += new System.EventHandler(this.recoverBootloaderScannerToolStripMenuItem_Click);
            // 
            // ConfigurationManagerToolStripMenuItem
            // 
            this.ConfigurationManagerToolStripMenuItem.Name = "ConfigurationManagerToolStripMenuItem";
            resources.ApplyResources(this.ConfigurationManagerToolStripMenuItem, "ConfigurationManagerToolStripMenuItem");
            this.ConfigurationManagerToolStripMenuItem.Click += new System.EventHandler(this.manageConfigurationToolStripMenuItem_Click);
            // 
            // manageFeatureKeyToolStripMenuItem
            // 
            this.manageFeatureKeyToolStripMenuItem.Name = "manageFeatureKeyToolStripMenuItem";
            resources.ApplyResources(this.manageFeatureKeyToolStripMenuItem, "manageFeatureKeyToolStripMenuItem");
            this.manageFeatureKeyToolStripMenuItem.Click += new System.EventHandler(this.manageFeatureKeyToolStripMenuItem_Click);
            // 
            // changeInterfaceToolStripMenuItem
            // 
            this.changeInterfaceToolStripMenuItem.Name = "changeInterfaceToolStripMenuItem";
            resources.ApplyResources(this.changeInterfaceToolStripMenuItem, "changeInterfaceToolStripMenuItem");
            this.changeInterfaceToolStripMenuItem.Click += new System.EventHandler(this.changeInterfaceToolStripMenuItem_Click);
            // 
            // commandConsoleToolStripMenuItem
            // 
            this.commandConsoleToolStripMenuItem.Name = "commandConsoleToolStripMenuItem";
            resources.ApplyResources(this.commandConsoleToolStripMenuItem, "commandConsoleToolStripMenuItem");
            this.commandConsoleToolStripMenuItem.Click += new System.EventHandler(this.commandConsoleToolStripMenuItem_Click);
            // 
            // updateScannerToolStripMenuItem
            // 
            this.updateScannerToolStripMenuItem.Name = "updateScannerToolStripMenuItem";
            resources.ApplyResources(this.updateScannerToolStripMenuItem, "updateScannerToolStripMenuItem");
            this.updateScannerToolStripMenuItem.Click += new System.EventHandler(this.updateScannerToolStripMenuItem_Click);
            // 
            // debugLoggingToolStripMenuItem
            // 
            this.debugLoggingToolStripMenuItem.Name = "debugLoggingToolStripMenuItem";
            resources.ApplyResources(this.debugLoggingToolStripMenuItem, "debugLoggingToolStripMenuItem");
            this.debugLoggingToolStripMenuItem.Click += new System.EventHandler(this.debugLoggingToolStripMenuItem_Click);
            // 
            // portCommsViewerToolStripMenuItem
            // 
            this.portCommsViewerToolStripMenuItem.Name = "portCommsViewerToolStripMenuItem";
            resources.ApplyResources(this.portCommsViewerToolStripMenuItem, "portCommsViewerToolStripMenuItem");
            this.portCommsViewerToolStripMenuItem.Click += new System.EventHandler(this.portCommsViewerToolStripMenuItem_Click);
            // 
            // logViewerToolStripMenuItem
            // 
            this.logViewerToolStripMenuItem.Name = "logViewerToolStripMenuItem";
            resources.ApplyResources(this.logViewerToolStripMenuItem, "logViewerToolStripMenuItem");
            this.logViewerToolStripMenuItem.Click += new System.EventHandler(this.logViewerToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolsStripMenuItem_Click);
            // 
            // securityToolStripMenuItem
            // 
            this.securityToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setComPortToolStripMenuItem,
            this.configurationToolStripMenuItem});
            this.securityToolStripMenuItem.Name = "securityToolStripMenuItem";
            resources.ApplyResources(this.securityToolStripMenuItem, "securityToolStripMenuItem");
            // 
            // setComPortToolStripMenuItem
            // 
            this.setComPortToolStripMenuItem.Name = "setComPortToolStripMenuItem";
            resources.ApplyResources(this.setComPortToolStripMenuItem, "setComPortToolStripMenuItem");
            this.setComPortToolStripMenuItem.Click += new System.EventHandler(this.setComPortToolStripMenuItem_Click);
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            resources.ApplyResources(this.configurationToolStripMenuItem, "configurationToolStripMenuItem");
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendErrorReportToolStripMenuItem,
            this.versionToolStripMenuItem_AboutScanalyzer});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // sendErrorReportToolStripMenuItem
            // 
            this.sendErrorReportToolStripMenuItem.Name = "sendErrorReportToolStripMenuItem";
            resources.ApplyResources(this.sendErrorReportToolStripMenuItem, "sendErrorReportToolStripMenuItem");
            this.sendErrorReportToolStripMenuItem.Click += new System.EventHandler(this.sendErrorReportToolStripMenuItem_Click);
            // 
            // versionToolStripMenuItem_AboutScanalyzer
            // 
            this.versionToolStripMenuItem_AboutScanalyzer.Name = "versionToolStripMenuItem_AboutScanalyzer";
            resources.ApplyResources(this.versionToolStripMenuItem_AboutScanalyzer, "versionToolStripMenuItem_AboutScanalyzer");
            this.versionToolStripMenuItem_AboutScanalyzer.Click += new System.EventHandler(this.versionToolStripMenuItem_Click);
            // 
            // versionToolStripMenuItem
            // 
            this.versionToolStripMenuItem.Name = "versionToolStripMenuItem";
            resources.ApplyResources(this.versionToolStripMenuItem, "versionToolStripMenuItem");
            // 
            // statusStrip2
            // 
            this.statusStrip2.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.statusStrip2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(214)))), ((int)(((byte)(244)))));
            resources.ApplyResources(this.statusStrip2, "statusStrip2");
            this.statusStrip2.GripMargin = new System.Windows.Forms.Padding(0);
            this.statusStrip2.ImageScalingSize = new System.Drawing.Size(16, 12);
            this.statusStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel2});
            this.statusStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.statusStrip2.Name = "statusStrip2";
            this.statusStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip2.SizingGrip = false;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(205)))), ((int)(((byte)(235)))));
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            this.toolStripStatusLabel2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel2.Margin = new System.Windows.Forms.Padding(0, 0, 0, -1);
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.SizingGrip = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // MasterMDI
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.statusStrip2);
            this.Controls.Add(this.mainScanalyzerMenuStrip);
            this.IsMdiContainer = true;
            this.Name = "MasterMDI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MasterMDI_FormClosing);
            this.Load += new System.EventHandler(this.MasterMDI_Load);
            this.mainScanalyzerMenuStrip.ResumeLayout(false);
            this.mainScanalyzerMenuStrip.PerformLayout();
            this.statusStrip2.ResumeLayout(false);
            this.statusStrip2.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.MenuStrip mainScanalyzerMenuStrip;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ConfigurationManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debugLoggingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem securityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commandConsoleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToScannerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeInterfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateScannerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setComPortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendErrorReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recoverBootloaderScannerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionToolStripMenuItem_AboutScanalyzer;
        private System.Windows.Forms.StatusStrip statusStrip2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem portCommsViewerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logViewerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageFeatureKeyToolStripMenuItem;
    }
}
