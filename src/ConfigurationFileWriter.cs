/*
 * Writes a configuration file from a ConfigWriterDetails as text lines: a header, one block per
 * interface, then a trailer, all sent to the caller's StreamWriter, which is closed at the end.
 * The header and each block open with a change-interface line whose prefix, from Restore, picks
 * master restore, factory restore or no restore, followed by one checksummed hex line per tag and
 * a commit line from Commit. Tags with centralized access are written once in the header and
 * skipped in the interface blocks. Block generation moves the container's CurrentInterface to each
 * interface in turn, writing the final interface's block last, and the trailer switches to that
 * interface, saves to the user area and appends any ULE script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using Scanalyzer.TestPortCommandsNameSpace;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;

namespace Scanalyzer
{

    /// <summary>
    /// Options for one write; the writer changes the container's CurrentInterface and closes the
    /// stream it is given.
    /// </summary>
    public class ConfigWriterDetails
    {
        public ConfigurationContainer _Config;
        //Add Notes with ID/Customer/Etc?
        public bool AddComments;
        /// <summary>
        /// Both commit flags take effect only for an advanced user; everyone else always gets the
        /// user-area commit.
        /// </summary>
        public bool CommitToFactory;
        public bool CommitToUser;
        /// <summary>
        /// DoRestore chooses whether a restoring prefix is used at all; MasterRestore then picks
        /// master over factory and is ignored when DoRestore is false.
        /// </summary>
        public bool DoRestore;
        public bool MasterRestore;
        public string Customer;
        /// <summary>
        /// Written as given in the ID CONFIG line, and padded or cut to ten characters for the
        /// coded ID line; a null ID makes GenerateFileHeader throw.
        /// </summary>
        public string ConfigID;
        /// <summary>
        /// Translated before being compared with the block interfaces, but used untranslated in the
        /// trailer.
        /// </summary>
        public ushort FinalInterface;
        /// <summary>
        /// Must be open for writing; WriteFile closes it after the last line.
        /// </summary>
        public StreamWriter File;
    }

    /// <summary>
    /// A class for writing out a config file that will be compatable with Windows.
    /// </summary>
    public class ConfigurationFileWriter
    {
        Logger Log;
        private ConfigWriterDetails _ConfigDetails;

        public ConfigurationFileWriter(ConfigWriterDetails cwd)
        {
            this._ConfigDetails = cwd;
            Log = new Logger(this);
        }

        private ConfigurationItemManager ConfigMaster
        {
            get { return this._ConfigDetails._Config.ConfigMaster; }
        }

        private ConfigurationContainer Config
        {
            get { return this._ConfigDetails._Config; }
        }

        /// <summary>
        /// Create the Config File and print it to the file called FILE
        /// </summary>
        public bool MakeConfig()
        {
            List<string> ConfigFile = new List<string>();

            // Order matters: ConfigurationFileReader takes notes from the header and reads code
            // lines only after the '&' line the header writes, so blocks and trailer must follow
            // the header.
            ConfigFile = GenerateFileHeader();
            ConfigFile.AddRange(GenerateAllInterfaces());
            ConfigFile.AddRange(GenerateFileTrailer());

            this.WriteFile(ConfigFile);

            // Always true; a failure while building or writing shows up as an exception instead.
            return true;
        }

        /// <summary>
        /// Print the given list of strings to file.
        /// </summary>
        /// <param name="file"></param>
        private void WriteFile(List<string> file)
        {
            StreamWriter f = this._ConfigDetails.File;
            foreach (string line in file)
            {
                // Zero-length strings are dropped so they leave no blank line; nulls must be
                // filtered out before this point.
                if (line.Length > 0)
                {
                    f.WriteLine(line);
                }
            }
            // The caller's stream is closed here, so the same details cannot be written twice.
            f.Close();
        }

        /// <summary>
        /// Go through all the interfaces, and create code if there is any change.
        /// </summary>
        /// <returns></returns>
        private List<string> GenerateAllInterfaces()
        {
            List<string> interfaces = new List<string>();

            // e.g. if FinalInterface translates to block 3, block 3 is skipped in the loop and
            // written after all the others, even when it is not among the block interfaces.
            ushort mainInterface = this.Config.ConfigMaster.TranslateInterface(this._ConfigDetails.FinalInterface);

            //Two loops to ensure that Final Interface is LAST, so when it's sent to the scanner
            // all other interfaces are overwritten prior to the main interface being overwritten.

            //Non-Main interfaces.
            foreach (ushort inface in this.Config.ConfigMaster.BlockInterfaces())
            {
                if (mainInterface != inface)
                {
                    // GenerateInterface reads CurrentInterface for its header line and name list,
                    // so it is set before each call; afterwards the container stays on the main
                    // interface.
                    this.Config.CurrentInterface = inface;
                    interfaces.AddRange(this.GenerateInterface());
                }
            }

            this.Config.CurrentInterface = mainInterface;
            interfaces.AddRange(this.GenerateInterface());
            return interfaces;
        }


        private List<string> GenerateULE()
        {
            List<string> ret = new List<string>();
            ret.Add("#-------< BEGIN ULE SCRIPT >-------------------------------");
            // Records go in unchanged between the two marker comment lines.
            ret.AddRange(this.Config.ULE.GetRecords());
            ret.Add("#-------< END ULE SCRIPT >-------------------------------");
            return ret;

        }

        /// <summary>
        /// Helper Function for turning CI_TAG_NAME into Tag Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string FancyName(string name)
        {
            StringBuilder sb = new StringBuilder();
            // e.g. CI_TAG_NAME becomes _TAG_NAME, then _tag_name, and each underscore turns into a
            // space and raises the next letter, giving ' Tag Name' with a leading space; only the
            // uppercase CI_ is replaced because Replace runs before ToLower.
            char[] chars = name.Replace("CI_", "_").ToLower().ToCharArray();
            bool makeUpper = false;
            foreach (char c in chars)
            {
                if (makeUpper)
                {
                    if (c >= 'a' && c <= 'z')
                    {
                        // Subtracting 32 turns an ASCII lowercase letter into uppercase; a digit
                        // or other character after an underscore is kept as is.
                        sb.Append((char)(c - 32));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    makeUpper = false;
                    continue;
                }

                if (c.CompareTo('_') == 0)
                {
                    makeUpper = true;
                    sb.Append(' ');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Create the header of the config file.
        /// </summary>
        /// <returns></returns>
        private List<string> GenerateFileHeader()
        {
            List<string> ret = new List<string>();

            string id = this._ConfigDetails.ConfigID;
            string customer = this._ConfigDetails.Customer;

            //First Line Signature of a config file.
            ret.Add("CF0X 0070");
            //Next is copy write info.
            ret.Add("Copyright Velrara ADC. " + DateTime.Now.Year.ToString());
            //Next is VERY important, config ID.
            ret.Add(String.Format("ID CONFIG,{0},{1},{2},{3}",
                                  id,
                                  customer,
                                  this.ConfigMaster.Product,
                                  this.ConfigMaster.Release));
            //Next we have creation time...
            ret.Add("FC " + DateTime.Now.ToLongDateString());
            // ConfigurationFileReader skips lines starting with '#' unless they start with '# ~',
            // so the account and assembly lines are read by people only.
            ret.Add("# File Created By " + WindowsIdentity.GetCurrent().Name);
            ret.Add("# " + Assembly.GetExecutingAssembly().FullName +
                    " " +
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            foreach (string n in this._ConfigDetails._Config.Notes)
	        {
                // The '# ~' prefix is what ConfigurationFileReader collects back into Notes.
                ret.Add("# ~" + n);
	        }
            ret.Add("&");
            ret.Add("# Master file: " + this.ConfigMaster.ConfigFileName);
            ret.Add("#");
            ret.Add("#-------< System Interface >-------------------------------");
            // The System line uses the same Restore prefix as each interface block header.
            ret.Add(FormatLine(this.Restore + "4640", "INTERFACE TYPE: System"));
            if (id.Length != 10)
            {
                // e.g. 'AB' becomes 'AB' plus eight spaces and a 12-character ID keeps its first
                // ten; the ID CONFIG line above still holds the unpadded text.
                id = id.PadRight(10);
                id = id.Substring(0, 10);
            }
            string code = "0060" + SupportFunctions.StringToHEXAscii(id) + " ";
            ret.Add(SupportFunctions.HexStringAddChecksum(code));
            // Centralized tags are read from whichever interface the container is on at this
            // point, before GenerateAllInterfaces starts moving CurrentInterface.
            ret.AddRange(this.GetSealedCentralizedTags());
            ret.Add(this.Commit);
            ret.Add("#");

            return ret;
        }

        private List<string> GetSealedCentralizedTags()
        {
            List<string> ret = new List<string>();

            ConfigurationContainer _Config = this._ConfigDetails._Config;
            foreach (ushort tag in _Config.GetTags())
            {
                try
                {
                    // Tag 96 is 0x0060, the tag the header already writes from ConfigID, so it is
                    // left out here.
                    if (tag != 96)
                    {
                        if (this.ConfigMaster.TagItems.ContainsKey(tag))
                        {
                            TagItemDetails tid = this.ConfigMaster.TagItems[tag];
                            if (tid.AccessCentralized)
                            {
                                TagContainer tc = _Config.GetInterfaceTagItem(_Config.CurrentInterface, tag);
                                if (tc != null)
                                {
                                    string aLine = GenerateConfigFileLine(tc, tid);
                                    if (aLine != null && aLine.CompareTo("") != 0) ret.Add(aLine);
                                }
                            }
                        }
                        else
                        {
                            // Unlike GenerateInterface, which writes unknown tags raw, the header
                            // logs them and leaves them out.
                            Log.Log("MCF Does Not contain definition for Tag item {0:X}", tag);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one tag is logged and the loop goes on with the rest.
                    Log.Error(e);
                }
            }
            return ret;
        }

        /// <summary>
        /// Takes a Tag Container and a Tag Item Details, and returns the value human friendly...
        /// IE: 04 would be True.
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="tc"></param>
        /// <returns></returns>
        private string GetDisplayText(TagItemDetails tid, TagContainer tc)
        {
            string ret = "";
            if (tid != null && tc != null && tc.Valid)
            {
                TagStrings tag_strings = tid.TagDetails;
                switch (tag_strings.type)
                {
                    case "Enumeration":
                        // An enumeration value is matched by its hex text against each named
                        // value; the first match returns the name, and no match falls back to the
                        // trimmed hex below.
                        ret = SupportFunctions.ByteArraytoHexString(tc.Value);
                        foreach (string key in tag_strings.Values.Keys)
                        {
                            if (tag_strings.Values[key].CompareTo(ret) == 0)
                            {
                                return key;
                            }
                        }
                        break;
                    case "Range":
                        return SupportFunctions.ByteArrayToIntString(tc.Value);
                    default:
                        ret = SupportFunctions.ByteArraytoHexString(tc.Value);
                        break;
                }
                //Does the return value begine with 00? Only hex text gets here; names and decimal
                // values keep their zeros.
                while (ret.StartsWith("00"))
                {
                    // Whole '00' pairs are stripped from both ends, e.g. hex text 0004 becomes 04,
                    // 0400 becomes 04, and 0000 becomes empty.
                    ret = ret.Substring(2);
                }
                while (ret.EndsWith("00"))
                {
                    ret = ret.Substring(0, ret.Length - 2);
                }
            }
            return ret;
        }

        /// <summary>
        /// Create a configuration file line.
        /// </summary>
        /// <param name="tc">The Tag Container</param>
        /// <param name="tid">Our Tag Item Details from the MCF</param>
        /// <returns></returns>
        private string GenerateConfigFileLine(TagContainer tc, TagItemDetails tid)
        {
            string ret = null;
            if (tid == null)
            {
                // Without details the tag is written raw, unvalidated and with no trailing comment
                // even when AddComments is set.
                ret = SupportFunctions.HexStringAddChecksum(tc.TagID.ToString("X4") +
                                                            SupportFunctions.ByteArraytoHexString(tc.Value));
            }
            else
            {
                // A tag that fails validation, or tag 96, yields null, which callers skip.
                if (tid.ValidateTagItem(tc, false, true))
                {
                    if (tid.TagID != 96)
                    {
                        // The line is the tag ID as four uppercase hex digits followed by the
                        // value's hex, with the checksum appended, e.g. tag 0x12 starts with 0012.
                        ret = SupportFunctions.HexStringAddChecksum(tc.TagID.ToString("X4") +
                                                                    SupportFunctions.ByteArraytoHexString(tc.Value));
                        if (this._ConfigDetails.AddComments)
                        {
                            // ConfigurationFileReader takes only the first token of a line, split
                            // on spaces, tabs and '#', so the name and display value added here
                            // are ignored on load.
                            ret = FormatLine(ret, FancyName(tid.TagDetails.name), GetDisplayText(tid, tc));
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Create the string that will be used to change the current interface of the config item.
        /// </summary>
        /// <returns></returns>
        private string GenerateInterfaceHeader()
        {
            // Only the low byte of the interface goes in, as two hex digits, e.g. interface 0x0105
            // gives 05; the trailer instead writes all four digits.
            string ret = this.Restore + this.Config.CurrentInterface.ToString("X4").Substring(2);
            string comment = "";
            switch (this.Restore)
            {
                case TestPortCommands.strTPCmdRestoreInterfaceFromMaster:
                    comment = "Restore from Master Defaults";
                    break;
                case TestPortCommands.strTPCmdRestoreInterfaceFromFactory:
                    comment = "Restore from Factory Settings";
                    break;
                case TestPortCommands.strTPCmdChangeInterfaceWithoutRestore:
                    comment = "Switch Interface Without Restore";
                    break;
            }
            return FormatLine(SupportFunctions.HexStringAddChecksum(ret), comment);

        }

        /// <summary>
        /// Create an interface block and add it to the current Config file.
        /// </summary>
        /// <returns></returns>
        private List<string> GenerateInterface()
        {

            List<string> ret = new List<string>();
            ret.Add("# Interface Block The Following Interfaces:");
            StringBuilder sb = new StringBuilder();
            sb.Append("#-----<");
            ushort targetInterface = this.Config.CurrentInterface;
            foreach (ushort translate in this.ConfigMaster.Interfaces())
            {
                // Every interface that translates to this block is named, so one block can list
                // several interfaces.
                if (this.ConfigMaster.TranslateInterface(translate) == targetInterface)
                {
                    sb.Append(this.ConfigMaster.InterfaceToNames[translate]);
                    sb.Append(" ,");
                }
            }
            if (sb.Length > 0)
            {
                // Removes the comma after the last name and keeps its space, e.g. two matches give
                // '#-----<A ,B >-----'.
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append(">-----");

            ret.Add(sb.ToString());
            ret.Add(this.GenerateInterfaceHeader());

            foreach (ushort tag in this.Config.GetTags())
            {
                if (this.ConfigMaster.TagItems.ContainsKey(tag))
                {
                    TagItemDetails tid = this.ConfigMaster.TagItems[tag];
                    bool isValid = true;
                    // Centralized tags went into the header, so blocks skip them.
                    if (tid.AccessCentralized) isValid = false;
                    if (isValid)
                    {
                        string aLine = GenerateConfigFileLine(this.Config[tag], tid);
                        if (aLine != null) ret.Add(aLine);
                    }
                }
                else
                {
                    //This is a tag item we don't have in our master config file...
                    //we should just add it to the config, and log it..
                    this.Log.Error("Writting S_Unknown Tag Item: " + this.Config[tag].ToString());
                    // Tags missing from the MCF are still written, raw and unvalidated, after
                    // being logged.
                    string aLine = GenerateConfigFileLine(this.Config[tag], null);
                    if (aLine != null) ret.Add(aLine);
                }
            }
            // Every block ends with the commit line chosen by Commit.
            ret.Add(this.Commit);

            ret.Add("#");

            return ret;
        }

        private string Restore
        {
            get
            {
                if (this._ConfigDetails.DoRestore)
                {
                    if (this._ConfigDetails.MasterRestore)
                    {
                        return TestPortCommands.strTPCmdRestoreInterfaceFromMaster;
                    }
                    else
                    {
                        return TestPortCommands.strTPCmdRestoreInterfaceFromFactory;
                    }
                }
                return TestPortCommands.strTPCmdChangeInterfaceWithoutRestore;
            }
        }

        private string Commit
        {
            get
            {
                // Non-advanced users always commit to the user area; for an advanced user both
                // flags give user and factory, factory alone gives factory, and anything else,
                // including neither, gives user.
                if (MasterMDI.AdvancedUser)
                {
                    if (this._ConfigDetails.CommitToFactory && this._ConfigDetails.CommitToUser)
                    {
                        return this.CommitToUserAndFactory;
                    }
                    if (this._ConfigDetails.CommitToFactory)
                    {
                        return this.CommitToFactory;
                    }
                    return this.CommitToUser;
                }
                else
                {
                    return this.CommitToUser;
                }
            }
        }

        private string FormatLine(string one)
        {
            return one;
        }

        private string FormatLine(string one, string two)
        {
            // The first text is left-aligned in 30 columns, then ' # ' and the second left-aligned
            // in 40; the three-part form adds ' : ' and right-aligns the third in 10.
            return String.Format("{0,-30} # {1,-40}", one, two);
        }

        private string FormatLine(string one, string two, string three)
        {
            return String.Format("{0,-30} # {1,-40} : {2, 10}", one, two, three);
        }

        #region Common Messages

        private string CommitToFactory
        {
            get
            {
                // Commit lines are the command followed by 01, checksummed, with a readable
                // comment.
                return this.FormatLine(
                    SupportFunctions.HexStringAddChecksum(TestPortCommands.strTPCmdCommitInterfaceToFactory + "01"),
                    "Commit interface to factory");
            }
        }
        private string CommitToUser
        {
            get
            {
                return this.FormatLine(
                    SupportFunctions.HexStringAddChecksum(TestPortCommands.strTPCmdCommitInterfaceToUser + "01"),
                    "Save interface to user area");
            }
        }
        private string CommitToUserAndFactory
        {
            get
            {
                return this.FormatLine(
                    SupportFunctions.HexStringAddChecksum(TestPortCommands.strTPCmdCommitInterfaceToBothUserAndFactory + "01"),
                    "Commit interface to user AND factory");
            }
        }

        private List<string> GenerateFileTrailer()
        {
            List<string> ret = new List<string>();
            ret.Add("#-------< Set active interface to " +
                this.ConfigMaster.InterfaceToNames[this._ConfigDetails.FinalInterface] +
                "  and copy to user area >----");

            // The final switch carries all four hex digits of FinalInterface and is followed by a
            // user-area commit whatever Commit would choose.
            string interfaceFinal = TestPortCommands.strTPCmdChangeInterfaceWithoutRestore + this._ConfigDetails.FinalInterface.ToString("X4");
            ret.Add(SupportFunctions.HexStringAddChecksum(interfaceFinal));
            ret.Add(this.CommitToUser);
            // The ULE section is written only when the container holds ULE data.
            if (this.Config.ULE != null)
            {
                ret.AddRange(this.GenerateULE());
            }
            // '$' is the last line of every file.
            ret.Add("$");

            return ret;
        }

        #endregion

    }
}
