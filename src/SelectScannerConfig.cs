using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Scanalyzer;


namespace Scanalyzer {
	public partial class SelectScannerConfig : Form {
		/// <summary>
		/// OK and the scale box stay disabled until a type is picked. Only advanced users see the
		/// version list; others get its first entry chosen for them.
		/// </summary>
		public SelectScannerConfig() {
			InitializeComponent();
			ShowInTaskbar = true;
			Log = new Logger(this);
			Types_Box.Items.AddRange(new List<string>(ScannerInformation.SCANNER_TYPES).ToArray());
			OK_B.Enabled = false;
			HasScale.Enabled = false;
			Version_Box.Visible = Scanalyzer.MasterMDI.AdvancedUser;
			Version_Box.Enabled = Scanalyzer.MasterMDI.AdvancedUser;
			VersionLabel.Visible = Scanalyzer.MasterMDI.AdvancedUser;
			VersionLabel.Enabled = Scanalyzer.MasterMDI.AdvancedUser;
		}

		private Logger Log;
		private CEZFileManager MCF { get { return MasterMDI.GetMasterMDI.FileManager; } }
		public static List<string> mcfValues = new List<string>();
		public static string platform = null;

		private void OK_B_Click(object sender, EventArgs e) { DialogResult = DialogResult.OK; }
		private void Cancel_B_Click(object sender, EventArgs e) { DialogResult = DialogResult.Cancel; }
		/// <summary>
		/// Returns the product names of XML files whose &lt;products&gt; section contains
		/// type_string. Every product number seen is appended to the static mcfValues, and platform
		/// is left set from the last file, whether it matched or not.
		/// </summary>
		private List<String> GetXMLFilesByTypeName(string type_string) {
			List<String> Version_Box_Items = new List<string>();

			foreach(string xml_file in MCF.GetFilesByType(type_string, ".xml")) {
				//Split off the extensions and what not
				string[] splits = xml_file.Split(new char[] { '/', '.' });
				// For a name like A/B.xml the split gives A, B and xml, so platform is A and the
				// product number is B.
				platform = splits[0];
				mcfValues.Add(splits[1]); // store product number
				//look for the type string
				//load in the file
				StreamReader reader = new StreamReader(MCF.GetFile(xml_file));
				string ass = reader.ReadToEnd();
				reader.Close();
				int n_index = ass.IndexOf("<products>");

				int ne_idex = ass.IndexOf("</products>");

				//  contains a "<products>" segment?  and is it in there.
				ass = ass.Substring(n_index, ne_idex - n_index);
				// This is a plain substring test, so the type name also matches inside a longer
				// name in that section.
				if(ass.Contains(type_string)) {

					int startslash = xml_file.IndexOf("/");
					int indexofdot = xml_file.IndexOf(".");
					// Takes the text between the first '/' and the first '.', e.g. B from A/B.xml.
					String Version_Box_String = xml_file.Substring(startslash + 1, indexofdot - (startslash + 1));
					Version_Box_Items.Add(Version_Box_String);
				}
			}
			return Version_Box_Items;
		}
		private void Types_Box_SelectedIndexChanged(object sender, EventArgs e) {
			Log.Log("Type: {0}", Types_Box.SelectedItem);
			//Call function to figure out what XML files there are for a given "type"
			if(Types_Box.SelectedItem != null) {
				Version_Box.Items.Clear();
				List<String> temp = GetXMLFilesByTypeName(Type_String);
				Version_Box.Items.AddRange(temp.ToArray());
				if(temp.Count > 0) {
					Version_Box.SelectedIndex = 0;
				}
				Version_Box_SelectedIndexChanged(this, new EventArgs()); //trigger this event so we're selected for real.
				if(ScannerInformation.CanHaveScale(Type_String)) {
					HasScale.Checked = true;
					HasScale.Enabled = true;
				} else {
					HasScale.Checked = false;
					HasScale.Enabled = false;
				}
				OK_B.Enabled = temp.Count > 0; //Ok button is enabled after a choice is presented.
			} else {
				OK_B.Enabled = false;
			}
		}


		//////////Scanner Type - Numeric Code
		///// 35 - 1400i2D
		///// 36 - 1100i
		///// 36 - 1200i
		///// 42 - 8300
		///// 43 - 8300 (with scale)
		///// 44 - 8500 (with CheckPoint antitheft)
		///// 45 - 8500 (with CheckPoint antitheft and scale)
		///// 46 - 8400
		///// 47 - 8400 (with scale)
		///// 48 - 8500 (with Sensormatic antitheft)
		///// 49 - 8500 (with Sensormatic antitheft and scale)
		///// 50 - 2X00
		///// 52 - 3200VSi
		///// 53 - 3300HSi
		///// 54 - 800i
		///// 55 - 9800
		///// 56 - 9800 lite
		///// 57 - 9300
		///// 58 - 9400
		///// 60 - 3450
		///// 62 - 3550
		///// 63 - Botero 1500i
		///// 255 - unknown
		///
		public string Type_String { //get the type of scanner from the "human-readable" string
			// Needs a selected type; with none, SelectedItem is null.
			get {
				return Types_Box.SelectedItem.ToString();
			}
			set {
				Types_Box.SelectedItem = value; //use to handle initial types
			}
		}
		public string Version_String {
			get { return Version_Box.SelectedItem.ToString(); }
			set { Version_Box.SelectedItem = value; }
		}
		public bool DoesScannerHaveScale {
			get { return HasScale.Checked; }
			set { HasScale.Checked = value; }
		}

		/// <summary>
		/// Only enables OK; it is disabled again when the type selection is cleared or a type has no version.
		/// </summary>
		private void Version_Box_SelectedIndexChanged(object sender, EventArgs e) {
			//We can enabled Ok if the type is selected.. and a version from the file name.
			if(Version_Box.SelectedItem != null) {
				OK_B.Enabled = true;
			}
		}
	}
}
