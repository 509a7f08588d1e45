using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Scanalyzer.TestPortCommandsNameSpace;

namespace Scanalyzer
{
    /// <summary>
    /// A class that will read a config definition in windows format, and output a ConfigurationContainer.
    /// </summary>
    internal class ConfigurationFileReader
    {
        //This public object will be what we read the config into.
        public ConfigurationContainer FileConfig;
        private ScannerAbstraction SA;

        /// <summary>
        /// Class for reading config files.
        /// </summary>
        /// <param name="sa"></param>
        public ConfigurationFileReader(ScannerAbstraction sa)
        {
            this.SA = sa;
        }


        /// <summary>
        /// Prompt for a file, then read it into the FileConfig variable.
        /// </summary>
        /// <returns>Was the file successfully read?</returns>
        public bool LoadAfile()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            using (DataSaver ini = new DataSaver("FolderSaver"))
            {
                ofd.InitialDirectory = ini.GetString("CONFIG_READER", Directory.GetCurrentDirectory());
                ofd.Filter = "Config Files *.tex |*.tex";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    ini.SetString("CONFIG_READER", Path.GetDirectoryName(ofd.FileName));
                    string file = Path.GetFileName(ofd.FileName);
                    this.FileConfig = new ConfigurationContainer(this.SA.ConfigManager, file);
                    // Master values are merged in first, so tags the file does not set keep their
                    // master defaults.
                    this.FileConfig.MergeOverwriteConfig(this.SA.ConfigManager.GetMasterConfiguration());
                    return this.ReadFile(ofd.FileName);
                }
            }
            return false;
       }

        /// <summary>
        /// Load the given file into the FileConfig.
        /// </summary>
        /// <param name="file">Path to a file, or just filename</param>
        /// <returns></returns>
        private bool ReadFile(string file)
        {

            if (file.Contains("\\"))
            {
                this.FileConfig.ConfigurationName = file.Substring(file.LastIndexOf("\\") + 1);
            }
            else
            {
                this.FileConfig.ConfigurationName = file;
            }
            bool isValid = false;
            // A record left unfinished by an earlier file is dropped.
            this.ULE = null;

            string[] lines = File.ReadAllLines(file);
            bool tag_mode = false;
            char[] splitChars = new char[] { ' ', '\t', '#' };
            foreach (string line in lines)
            {
                // Notes are written as "# ~text"; they are taken before the other "#" lines are skipped.
                if (line.StartsWith("# ~"))
                {
                    this.FileConfig.Notes.Add(line.Remove(0, 3));

                    continue;
                }
                if (line.StartsWith("#")) continue;
                //There is a seperator between the notes and the codes.  This is denoted with the &
                if (tag_mode)
                {
                    // '#' is a separator, so a trailing comment after a code is cut off and only
                    // the first field is taken as the code.
                    string[] cmds = line.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    if (cmds.Length == 0) continue;

                    string code = cmds[0];

                    // Eight hex digits is the shortest code handled: a four-digit action, data,
                    // and a two-digit checksum.
                    if (code.Length < 8) continue;
                    byte[] bytes;
                    if (SupportFunctions.TryHexStringToByteArray(code, out bytes))
                    {
                        string action = code.Substring(0, 4);
                        // For example "4640" + "01" + "CS": action "4640", data "01", and the last
                        // two digits are dropped as the checksum.
                        string data = code.Substring(4, code.Length - 6); //Strip the checksum off, the rest is the data

                        this.DoAction(action, data);
                        isValid = true;
                    }
                    else
                    {
                        throw new Exception("UNEXPECTED...");
                    }
                    continue;
                }

                if (line.StartsWith("&"))
                {
                    tag_mode = true;
                    continue;
                }
            }
            // A file counts as valid only if at least one code line was read from it (the master
            // values merged in first always count); only headers or notes give the error dialog.
            if (isValid && this.FileConfig.FullTagCount > 0)
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            if (isValid == false)
            {
                MessageBox.Show("Invalid Config File.",
                                "Invalid Config File.",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.None,
                                MessageBoxDefaultButton.Button1,
                                (MessageBoxOptions)DefinedValues.MB_TOPMOST);
            }
            return isValid;
        }//End readfile

       
        /// <summary>
        /// Parse a line of data and take the actions.
        /// </summary>
        /// <param name="Action">The action we wish to take</param>
        /// <param name="bytes">the data</param>
        private void DoAction(string Action, string bytes)
        {
            // We now have either Tag Action, or Restore + Tag Intf action.
            // Divide these up into the appropriate components.
            ushort tagID = SupportFunctions.HexStringToShort(Action);
            byte[] data = SupportFunctions.HexStringToByteArray(bytes);
            ushort targetInterface = 0;

            switch (Action)
            {
                case TestPortCommands.strTPCmdChangeInterfaceWithoutRestore:
                case TestPortCommands.strTPCmdRestoreInterfaceFromFactory:
                case TestPortCommands.strTPCmdRestoreInterfaceFromMaster:
                    targetInterface = SupportFunctions.HexStringToByte(bytes);
                    // The interface becomes current only if TranslateInterface gives a non-zero
                    // result; otherwise the previous interface is kept.
                    if (this.FileConfig.ConfigMaster.TranslateInterface(targetInterface) != 0)
                    {
                      this.FileConfig.CurrentInterface = targetInterface;
                    }
                    byte[] interfaceData = new byte[2];
                    // A one-byte interface ID is padded to two bytes with a leading zero, so 0x05
                    // is stored as 00 05.
                    if (data.Length == 1)
                    {
                        interfaceData[0] = 0;
                        interfaceData[1] = data[0];
                    }
                    else
                    {
                        interfaceData[0] = data[0];
                        interfaceData[1] = data[1];
                    }
                    this.FileConfig[this.FileConfig.CurrentInterface] = new TagContainer((ushort)1, interfaceData);
                    break;
                case "7FF8":
                    // A ULE chunk's payload starts after the first eight hex digits of its data.
                    string ULE_DATA = bytes.Substring(8);

                    byte[] temp_data = SupportFunctions.HexStringToByteArray(ULE_DATA);
                    if (this.ULE ==null)
                    {
                        this.ULE = new List<byte>();
                        // The record length is read from hex digits 8 to 11 of the first chunk's
                        // payload.
                        this.ULE_Length = ushort.Parse(ULE_DATA.Substring(8, 4), System.Globalization.NumberStyles.HexNumber);
                        this.ULE_Count = 2; //We start counting at 2 because these two bytes are included in the length.
                    }
                    else
                    {
                        this.ULE_Count += (ushort)temp_data.Length;
                    }
                    this.ULE.AddRange(temp_data);

                    // A record is parsed only when the byte count exactly equals the stated
                    // length; a count that passes the length never completes.
                    if (this.ULE_Length == this.ULE_Count)
                    {
                        this.FileConfig.ULE = ConfigurationULE.ParseData(this.ULE.ToArray());
                        this.ULE = null;
                        this.ULE_Count = 0;
                        this.ULE_Length = 0;
                    }
                    break;
                case TestPortCommands.strTPCmdCommitInterfaceToUser:
                case TestPortCommands.strTPCmdCommitInterfaceToFactory:
                case TestPortCommands.strTPCmdCommitInterfaceToBothUserAndFactory:
                    // The commits mark the areas the file is committed to.
                    if (Action.CompareTo(TestPortCommands.strTPCmdCommitInterfaceToBothUserAndFactory) == 0)
                    {
                        this.FileConfig.Factory = true;
                        this.FileConfig.User = true;
                    }
                    else if (Action.CompareTo(TestPortCommands.strTPCmdCommitInterfaceToFactory) == 0)
                    {
                        this.FileConfig.Factory = true;
                    }
                    else
                    {
                        this.FileConfig.User = true;
                    }
                    break;
                default:
                    // Tags that come before any interface has been selected are dropped.
                    if (this.FileConfig.CurrentInterface != 0)
                    {
                        this.FileConfig.SetInterfaceTagItem(this.FileConfig.CurrentInterface, new TagContainer(tagID, data));
                    }
                    break;
            }
        }
        #region ULE Variables
        //For assembling ULE records which may come through in more than one "tag"
        List<byte> ULE = null;
        ushort ULE_Length = 0;
        ushort ULE_Count = 0;
        #endregion
    }
}
