namespace Scanalyzer {
	partial class SelectScannerConfig {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectScannerConfig));
			this.label1 = new System.Windows.Forms.Label();
			this.VersionLabel = new System.Windows.Forms.Label();
			this.OK_B = new System.Windows.Forms.Button();
			this.Types_Box = new System.Windows.Forms.ComboBox();
			this.Version_Box = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.HasScale = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// VersionLabel
			// 
			resources.ApplyResources(this.VersionLabel, "VersionLabel");
			this.VersionLabel.Name = "VersionLabel";
			// 
			// OK_B
			// 
			resources.ApplyResources(this.OK_B, "OK_B");
			this.OK_B.Name = "OK_B";
			this.OK_B.UseVisualStyleBackColor = true;
			this.OK_B.Click += new System.EventHandler(this.OK_B_Click);
			// 
			// Types_Box
			// 
			this.Types_Box.FormattingEnabled = true;
			resources.ApplyResources(this.Types_Box, "Types_Box");
			this.Types_Box.Name = "Types_Box";
			this.Types_Box.SelectedIndexChanged += new System.EventHandler(this.Types_Box_SelectedIndexChanged);
			// 
			// Version_Box
			// 
			this.Version_Box.FormattingEnabled = true;
			resources.ApplyResources(this.Version_Box, "Version_Box");
			this.Version_Box.Name = "Version_Box";
			this.Version_Box.SelectedIndexChanged += new System.EventHandler(this.Version_Box_SelectedIndexChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// HasScale
			// 
			resources.ApplyResources(this.HasScale, "HasScale");
			this.HasScale.Name = "HasScale";
			this.HasScale.UseVisualStyleBackColor = true;
			// 
			// SelectScannerConfig
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.HasScale);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.Version_Box);
			this.Controls.Add(this.Types_Box);
			this.Controls.Add(this.OK_B);
			this.Controls.Add(this.VersionLabel);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectScannerConfig";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label VersionLabel;
		private System.Windows.Forms.Button OK_B;
		private System.Windows.Forms.ComboBox Types_Box;
		private System.Windows.Forms.ComboBox Version_Box;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox HasScale;
	}
}
