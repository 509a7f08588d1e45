using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using Scanalyzer.TestPortCommandsNameSpace;

namespace Scanalyzer
{
    /// <summary>
    /// Parses the product's master settings XML once and holds the tag tables, category indexes and
    /// the interface-to-block overlay for that one product.
    /// </summary>
    public class ConfigurationItemManager
    {
        #region Internals
        public readonly string Product;
        public readonly bool HasScale;

        public readonly string ConfigFileName;
        public readonly string MCFName;
        public readonly string Release;
        public readonly string Version;
        public readonly string Created;
        public readonly string Control;

        /// <summary>
        /// Return a dictionary key'd by interface value (in hex format) with the value being the product type.
        /// </summary>
        public readonly Dictionary<UInt16, string> InterfaceToNames;

        /// <summary>
        /// Pairs tag numbers to tag items
        /// </summary>
        public readonly Dictionary<UInt16, TagItemDetails> TagItems;

        public readonly List<ProductDetails> Products;

        /// <summary>
        /// CategoriesAndValues[category][product types]
        /// </summary>
        public readonly Dictionary<string, List<string>> CategoriesAndValues = new Dictionary<string, List<string>>();

        /// <summary>
        /// CatSubCategories[cat][sub_cat][tag items]
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, List<string>>> CatSubCategories = new Dictionary<string, Dictionary<string, List<string>>>();

        /// <summary>
        /// Given a TagName get the TagID
        /// </summary>
        public readonly Dictionary<string, UInt16> TagNameToNumber = new Dictionary<string, ushort>();

        /// <summary>
        /// Given a TagID get the TagName
        /// </summary>
        public readonly Dictionary<UInt16, string> TagNumberToName = new Dictionary<ushort, string>();

        private List<UInt16> ValidInterfaces = new List<UInt16>();
        private Dictionary<UInt16, UInt16> InterfaceToBlockInterfaces = new Dictionary<ushort, ushort>();
        #endregion

        /// <summary>
        /// Datasaver location for scanner class information.
        /// </summary>
        public ConfigurationItemManager(Stream ms, string filename, SelectScannerConfig ssc)
        {
            ConfigFileName = filename;

            Product = ssc.Type_String;
            // Give priority to the file info based Scanner values.
            HasScale = ssc.DoesScannerHaveScale;
 
            TagItems = new Dictionary<UInt16, TagItemDetails>();
            Products = new List<ProductDetails>();
            InterfaceToNames = new Dictionary<ushort, string>();

            var tag_string_table_offsets = new Dictionary<string, UInt16>();

            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            xmlReaderSettings.IgnoreWhitespace = true;
            XmlReader reader = XmlReader.Create(ms, xmlReaderSettings);

            var tag_string_table = new List<string>();
            string mask = "";
            UInt16 mask_16 = 0;

            // The master file is read in one pass, so the order of elements matters: product
            // entries must come before the first tagitem for the mask lookup, and interface
            // strings must come before the tag items that refer to them.
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "cfgmaster":
                            while (reader.MoveToNextAttribute())
                            {
                                switch (reader.Name)
                                {
                                    case "name":
                                        this.MCFName = reader.Value;
                                        break;
                                    case "release":
                                        this.Release = reader.Value;
                                        break;
                                    case "version":
                                        this.Version = reader.Value;
                                        break;
                                    case "created":
                                        this.Created = reader.Value;
                                        break;
                                    case "control":
                                        this.Control = reader.Value;
                                        break;
                                }
                            }
                            break;
                        case "product":
                            this.Products.Add(new ProductDetails(reader));
                            break;
                        case "interface":
                            tag_string_table.Add(reader.ReadString());
                            break;
                        case "tagitem":
                            // The mask is looked up only once, at the first tagitem. If no product
                            // entry matches this.Product, mask_16 stays 0 and every tag is
                            // filtered out below.
                            if (mask.CompareTo("") == 0)
                            {
                                foreach (ProductDetails pd in this.Products)
                                {
                                    if (pd.Type.CompareTo(this.Product) == 0)
                                    {
                                        mask = pd.Mask.Replace("0x", "");
                                        mask_16 = SupportFunctions.HexStringToShort(mask);
                                        break;
                                    }
                                }
                            }
                            // TagStrings advances the reader, so this loop keeps consuming
                            // consecutive tagitem elements until the reader lands on something
                            // else.
                            while (reader.Name.CompareTo("tagitem") == 0)
                            {
                                TagItemDetails td = new TagItemDetails(new TagStrings(reader, tag_string_table), ref tag_string_table_offsets);
                                // I use this style so I can add tags to the database while ignoring tags not in this product.
                                bool add_tag = true;
                                // Check to see if the mask is valid. If it is not valid don't add it.
                                if ((td.ProductMask & mask_16) == 0) {
                                    add_tag = false;
                                }

                                // If the tag is a "scale" tag and the ProductHasScale == False then it don't add it.
                                if (td.IsScaleTag && !HasScale) {
                                    add_tag = false;
                                }
                                if (td.TagType == TagType.Action) {
                                    add_tag = false;
                                }
                                // The first definition of a TagID wins; later duplicates are
                                // ignored rather than throwing.
                                if (add_tag && !TagItems.ContainsKey(td.TagID)) {
                                    TagItems.Add(td.TagID, td);
                                }
                            }
                            break;
                    }
                }
            }

            // Now get the interface details. This is tag 1.
            TagItemDetails tag1 = TagItems[1];
            foreach (KeyValuePair<string, string> tagC in tag1.TagDetails.Values)
            {
                UInt16 val = SupportFunctions.HexStringToShort(tagC.Value);
                // Add throws if two interface entries of tag 1 parse to the same hex value.
                InterfaceToNames.Add(val, tagC.Key);
            }

            // Default to identity:
            if (!this.IsBlockOverlayComplete)
            {
                var x = new Dictionary<UInt16, UInt16>();
                foreach (UInt16 i in tag1.DefaultInterfaceValues.Keys)
                {
                    x.Add(i, i);
                }

                SaveBlockInterfaceTranslator(x, false);
            }
            else
            {
                LoadBlockInterfaceTranslator();
            }


            // Now build all of the name lookup tables
            foreach (TagItemDetails tid in this.TagItems.Values)
            {
                // Tag names must be unique across the kept tags, because Add throws on a duplicate
                // name.
                this.TagNameToNumber.Add(tid.TagDetails.name, tid.TagID);
                this.TagNumberToName.Add(tid.TagID, tid.TagDetails.name);
                
                foreach (var categories in tid.TagDetails.GeneralAndSubCategories)
                {
                    if (!this.CategoriesAndValues.ContainsKey(categories.Key))
                    {
                        this.CategoriesAndValues.Add(categories.Key, new List<string>());
                        this.CatSubCategories.Add(categories.Key, new Dictionary<string, List<string>>());
                    }
                    // A category with no sub-categories lists the tag directly; otherwise the tag
                    // is listed only under each of its sub-categories.
                    if (categories.Value.Count == 0)
                    {
                        this.CategoriesAndValues[categories.Key].Add(tid.TagDetails.name);
                    }
                    else
                    {
                        Dictionary<string, List<string>> sub_categories = this.CatSubCategories[categories.Key];
                        foreach (string sub_cate in categories.Value)
                        {
                            if (!sub_categories.ContainsKey(sub_cate))
                            {
                                sub_categories.Add(sub_cate, new List<string>());
                            }
                            sub_categories[sub_cate].Add(tid.TagDetails.name);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Perform a string search of ALL tags.
        /// </summary>
        public List<ushort> PerformStringTableLookup(string search)
        {
            var ret_val = new List<ushort>();

            string[] space = new string[] { " ", "\t" };

            // Return every tag for the scanner.
            if (search == null || search.Trim().CompareTo("") == 0)
            {
                ret_val.AddRange(this.TagItems.Keys);
            }
            else
            {
                string[] _split_search = search
                    .ToUpper().Split(space, StringSplitOptions.RemoveEmptyEntries);

                foreach (TagItemDetails tid in this.TagItems.Values)
                {
                    bool thistid = true;
                    foreach (string srch in _split_search)
                    {
                        if (!tid.SearchString.Contains(srch))
                        {
                            thistid = false;
                            break;
                        }
                    }

                    if (thistid)
                    {
                        ret_val.Add(tid.TagID);
                    }
                }


            }

            return ret_val;
        }





        /// <summary>
        /// Whether the block overlay is valid and complete.
        /// </summary>
        public bool IsBlockOverlayComplete
        {
            get
            {
                using (DataSaver ds = new DataSaver("Scanners\\" + this.Product + "\\InterfaceOverlay\\"))
                {
                    return ds.SetOrGetBool("BlockOverlayComplete", false);
                }
            }
        }

        /// <summary>
        /// Wipes every stored value for the product, including the completion flag, before writing.
        /// Entries missing from the new map therefore don't survive, and the in-memory tables are
        /// reloaded from what was stored.
        /// </summary>
        private void SaveBlockInterfaceTranslator(Dictionary<UInt16, UInt16> inf_to_block_inf, bool complete)
        {
            using (DataSaver ds = new DataSaver("Scanners\\" + this.Product + "\\InterfaceOverlay\\"))
            {
                string[] protused = ds.GetValues();
                foreach (string proto in protused)
                {
                    ds.DelValue(proto);
                }

                foreach (KeyValuePair<UInt16, UInt16> pair in inf_to_block_inf)
                {
                    // Keys and values are stored as four-digit hex, such as 0x1A becoming "001A".
                    // LoadBlockInterfaceTranslator and the cleanup in GetDefaultConfiguration both
                    // expect this format.
                    ds.SetString(pair.Key.ToString("X4"), pair.Value.ToString("X4"));
                }
                ds.SetBool("BlockOverlayComplete", complete);
            }
            this.LoadBlockInterfaceTranslator();
        }

        /// <summary>
        /// Rebuilds both tables from the stored values. Every stored key becomes a valid interface;
        /// entries with empty values are skipped.
        /// </summary>
        private void LoadBlockInterfaceTranslator()
        {
            this.InterfaceToBlockInterfaces = new Dictionary<ushort, ushort>();
            this.ValidInterfaces = new List<UInt16>();
            using (DataSaver ds = new DataSaver("Scanners\\" + this.Product + "\\InterfaceOverlay\\"))
            {
                string[] protused = ds.GetValues();
                foreach (string proto in protused)
                {
                    if (proto == "BlockOverlayComplete") continue;
                    string val = ds.GetString(proto, "");
                    if (val == "") continue;

                    UInt16 inf = SupportFunctions.HexStringToShort(proto);
                    UInt16 vinf = SupportFunctions.HexStringToShort(val);
                    this.InterfaceToBlockInterfaces.Add(inf, vinf);
                    this.ValidInterfaces.Add(inf);
                }
            }
        }



        /// <summary>
        /// Gets the "Default" configuration.
        /// </summary>
        public ConfigurationContainer GetBlankConfiguration(string configName)
        {
            // Return the ConfigurationContainer
            return new ConfigurationContainer(this, configName);
        }

        /// <summary>
        /// This function gets the media defined master configuration. This is NOT a factory or a user configuration. It is a media defined value. This is NOT what the "master" config
        /// is in a CS9000X terminal.
        /// </summary>
        public ConfigurationContainer GetMasterConfiguration()
        {
            //Get the default blank interface. Basically the entire configuration containing zeros...
            ConfigurationContainer cc = new ConfigurationContainer(this, "Master Values: " + this.Product);

            // First get all of the default factory interface values for interface 0. 
            // Then set them into our configuration, this is to ensure that the media supplied data overwrites the interface 
            // configuration.

                foreach (UInt16 inf in this.BlockInterfaces())
                {
                    cc.CurrentInterface = inf;

                    foreach (UInt16 idx in this.TagItems.Keys)
                    {
                        // Throws KeyNotFoundException if a tag has no default entry for a block
                        // interface.
                        TagContainer tc = this.TagItems[idx].DefaultInterfaceValues[inf];
                        // Tags that have a value for this interface take the master value from the
                        // file. Tags without one keep the default container, so unset tags stay
                        // unset.
                        if (tc.Value != null)
                        {
                            cc[idx] = this.TagItems[idx].MasterValue;
                        }
                        else
                        {
                            cc[idx] = tc;
                        }
                    }
                }

            cc.User = true;
            cc.Factory = true;

            // Return our new configuration
            return cc;
        }

        /// <summary>
        /// This function fetchs the factory defined default configuration. This is NOT a media or a user configuration. It is a factory defined configuration. This is NOT what the "default" config
        /// is in a CS9000X terminal.
        /// </summary>
        public ConfigurationContainer GetDefaultConfiguration()
        {
            Logger Log = new Logger(this);

            //Get the default blank interface. Basically the entire configuration containing zeros...
            ConfigurationContainer cc = new ConfigurationContainer(this, "Recommended Values: " + this.Product);

            // First get all of the default factory interface values for interface 0. 
            // Then set them into our configuration, this is to ensure that the factory overwrites the media supplied values.
            UInt16 default_inf = 1;
            List<string> err_interfaces = new List<string>();
            int err = 0;

            TagContainer tc_TagREC = this.TagItems[default_inf].DefaultInterfaceValues[default_inf];

            DataSaver regaccess = new DataSaver();

            foreach (UInt16 inf in this.BlockInterfaces())
            {
                cc.CurrentInterface = inf;

                foreach (UInt16 idx in this.TagItems.Keys)
                {
                    try
                    {
                        cc[idx] = this.TagItems[idx].DefaultInterfaceValues[inf];
                    }
                    catch
                    {
                        string invalid_inf = inf.ToString("X");
                        if (!err_interfaces.Contains(invalid_inf))
                        {
                            err_interfaces.Add(invalid_inf);
                            err++;
                            Log.Log("Error interface value " + invalid_inf + " detected in the registry");
                        }
                    }
                }
            }
            // Already Corrupted so lets delete the illegal reg keys :(.
            if (err_interfaces.Count > 0)
            {
                string product = this.Product;
                foreach (string i_val in err_interfaces)
                {
                    StringBuilder sb = new StringBuilder();
                    int x = i_val.Length;
                    // Left-pads the hex value to four digits so it matches the "X4" key format the
                    // overlay was saved with. For example, "1A" becomes "001A".
                    for (int i = (4 - x); i > 0; i--)
                    {
                        sb.Append("0");
                    }
                    sb.Append(i_val);

                    if (regaccess.DelRegKeyValues(@"Scanners\" + product + @"\InterfaceOverlay", sb.ToString()))
                    {
                        Log.Log("Removed interface value " + sb.ToString() + " from the registry for " + product);
                    }
                    else
                    {
                        Log.Log("Sorry something went wrong, the registry entry at " + sb.ToString() + " for " + product + " was not removed!");
                    }
                }

                if (MessageBox.Show(
                    String.Format("The registry contains {0} interface value(s) not recognized by the scanner app code.", err) +
                    " Scanalyzer must be restarted to fix it.\nWe apologize for any inconvenience. Click OK to restart now.",
                    "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST) == DialogResult.OK)
                {
                    Application.Restart();
                    // Restart only starts a new instance. Exit then stops this one at once so it
                    // doesn't go on with the partly filled configuration.
                    Environment.Exit(0);
                }
            }

            regaccess.Dispose();
            cc.User = true;
            cc.Factory = true;

            // Return the DefaultConfigurationContainer
            return cc;
        }


        /// <summary>
        /// Gives a list of known "ObservedInterfaces".
        /// </summary>
        public List<UInt16> Interfaces()
        {
            return new List<UInt16>(this.InterfaceToBlockInterfaces.Keys);
        }


        /// <summary>
        /// Translate an unlimited number of interfaces into the number of interfaces we use for the media supplied interface values.
        /// </summary>
        public ushort TranslateInterface(ushort inf)
        {
            if (this.InterfaceToBlockInterfaces.ContainsKey(inf))
            {
                return this.InterfaceToBlockInterfaces[inf];
            }

            // Unmapped interfaces fall back to 0. Callers indexing by the result need a block
            // entry for 0, or the lookup fails.
            return 0;
        }

        /// <summary>
        /// Gets the valid tags for this configuration.
        /// </summary>
        /// <returns>List of TagIDs valid for this configuration.</returns>
        public List<ushort> GetTags(ushort inf)
        {
            // Unlike TranslateInterface, this throws for an interface that isn't in the overlay.
            inf = this.InterfaceToBlockInterfaces[inf];
            List<UInt16> ret_val = new List<ushort>();
            foreach (KeyValuePair<UInt16, TagItemDetails> kvp in this.TagItems)
            {
                TagContainer tc = kvp.Value.DefaultInterfaceValues[inf];
                if (tc.Valid)
                {
                    ret_val.Add(tc.TagID);
                }
            }
            return ret_val;
        }

        /// <summary>
        /// Returns the distinct block interfaces in overlay order, keeping only those that are
        /// themselves overlay keys. This means a block interface that isn't also mapped from itself
        /// is left out.
        /// </summary>
        public List<UInt16> BlockInterfaces()
        {
            List<UInt16> x = new List<ushort>();
            foreach (UInt16 i in this.InterfaceToBlockInterfaces.Values)
            {
                if (ValidInterfaces.Contains(i) && !x.Contains(i)) x.Add(i);
            }
            return x;
        }

       public void SetBlockOverlay(TestPortCommandsNameSpace.ReadInterfaceAndBlockInformationResponse valid_infs, TestPortCommandsNameSpace.ReadValidIFTypesAndConfigBlocksResponse inf_to_Block)
        {
            var known_protocol = new List<ushort>(this.InterfaceToNames.Keys);
            var known_interface = valid_infs.ValidInterfaces();
            var block_defaults = inf_to_Block.GetInterfaceToBlocks();

            var blk_to_infs = new Dictionary<byte, ushort>();

            // Create the blocks to interfaces map from USB only; the first interface on a block
            // stands for it.
            foreach (ushort ui in this.BlockInterfaces())
            {
                if (known_interface.Contains(ui) && known_protocol.Contains(ui) && !blk_to_infs.ContainsKey(block_defaults[ui]))
                {
                    blk_to_infs.Add(block_defaults[ui], ui);
                }
            }

            // map the other values back to block values
            var inf_to_block = new Dictionary<ushort, ushort>();
            // Every reported interface that tag 1 names is mapped to the representative of its
            // default block. Interfaces whose block has no representative are dropped from the
            // saved overlay.
            foreach (ushort ui in known_interface)
            {
                if (known_protocol.Contains(ui))
                {
                    byte defblk = block_defaults[ui];
                    if (blk_to_infs.ContainsKey(defblk))
                    {
                        ushort use_as_default = blk_to_infs[defblk];
                        inf_to_block.Add(ui, use_as_default);
                    }
                }
            }
            // Saved as complete, so later constructions load this map instead of rebuilding
            // identity.
            SaveBlockInterfaceTranslator(inf_to_block, true);
        }

        


    }
}
