using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Scanalyzer
{
    /// <summary>
    /// Groups the active, factory and user configurations shown together.
    /// </summary>
    public class ComplexConfigContainer
    {
        public ConfigurationContainer Active { get; set; }
        public ConfigurationContainer Factory { get; set; }
        public ConfigurationContainer User { get; set; }
    }

    /// <summary>
    /// The configuration container class encompases the entire concept of a scanner configuration. 
    /// It is a summation of all tags, including ULE, and how ever else we want to extend it.
    /// </summary>
    public class ConfigurationContainer
    {
        #region internals

        ///<summary> Dictionary of interface containing relation to list of TagContainers that were predefined </summary>
        private Dictionary<UInt16, Dictionary<UInt16, TagContainer>> FullConfig =
            new Dictionary<UInt16, Dictionary<UInt16, TagContainer>>();

        /// <summary>
        /// Named by string because this class has no manager instance to hand the logger.
        /// </summary>
        private Logger Log = new Logger("ConfigurationContainer");

        public ConfigurationULE ULE;

        public bool Factory;
        public bool User;

        private string _Config_Name_Internal;
        public string ConfigurationName
        {
            get { return this._Config_Name_Internal; }
            set
            {
                // Characters that are invalid in file names become spaces, so the name can be used
                // as a file name. For example, "a/b" becomes "a b".
                char[] invalid = Path.GetInvalidFileNameChars();
                string x = value;
                foreach (char ch in invalid)
                {
                    x = x.Replace(ch, ' ');
                }
                this._Config_Name_Internal = x;
            }
        }

        /// <summary>
        /// Get a count of the number of predefined tags
        /// </summary>
        public int TagCount
        {
            // Throws KeyNotFoundException when the translated current interface has no block
            // entry.
            get { return this.FullConfig[this.InternalInterface].Count; }
        }

        /// <summary>
        /// Get a count of the number of predefined tags
        /// </summary>
        public int FullTagCount
        {
            get
            {
                int cnt = 0;
                foreach (KeyValuePair<UInt16, Dictionary<UInt16, TagContainer>> dkp in this.FullConfig)
                {
                    cnt += dkp.Value.Count;
                }
                return cnt;
            }
        }

        /// <summary>
        /// These notes allow us to leave notes when we combine config files. If a files imported was invalid we can leave it there for later viewing.
        /// </summary>
        public List<string> Notes = new List<string>();

        /// <summary>
        /// This is the reference to the configuration master class.
        /// </summary>
        public readonly ConfigurationItemManager ConfigMaster;

        #endregion

        /// <summary>
        /// Removes a tag from the configuration. Use in the event of ULE being added or removed.
        /// </summary>
        /// <param name="id"></param>
        public void RemoveTagItem(UInt16 id)
        {
            foreach (UInt16 ui in FullConfig.Keys)
            {
                if (FullConfig[ui].ContainsKey(id))
                {
                    FullConfig[ui].Remove(id);
                }
            }
        }
        /// <summary>
        /// Adds a tag from the configuration. Use in the event of ULE being added or removed.
        /// </summary>
        /// <param name="id"></param>
        public void AddTagItem(UInt16 id)
        {
            if (ConfigMaster.TagItems.ContainsKey(id))
            {
                // Walk each TagItemDetails and add them back to the list with the default values.
                TagItemDetails tid = ConfigMaster.TagItems[id];
                // Only interfaces where the tag is missing get a fresh clone of its default.
                // Interfaces with no default for the tag stay without it.
                foreach (UInt16 ui in FullConfig.Keys)
                {
                    if (!FullConfig[ui].ContainsKey(id))
                    {
                        if (tid.DefaultInterfaceValues.ContainsKey(ui))
                        {
                            TagContainer tc = tid.DefaultInterfaceValues[ui].Clone();
                            FullConfig[ui].Add(id, tc);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This constructor takes ConfigurationItemManager as its XML settingspackage underlayment.
        /// </summary>
        /// <param name="config_master">Configuration Master based on the scanner type. Provides all of the details to how various things fit.</param>
        /// <param name="config_name">Name of the configuration itself.</param>
        public ConfigurationContainer(ConfigurationItemManager config_master, string config_name)
        {
            // Copy our config_master locally.
            this.ConfigMaster = config_master;

            this.ConfigurationName = config_name;

            // Make empty TagContainers for each TAGID in the TagItem
            foreach (UInt16 inf in config_master.BlockInterfaces())
            {
                FullConfig.Add(inf, new Dictionary<UInt16, TagContainer>());
            }
        }

        private UInt16 current_interface = 0;
        public UInt16 CurrentInterface
        {
            get { return this.current_interface; }
            set
            {
                this.current_interface = value;
            }
        }

        UInt16 InternalInterface
        {
            get
            {
                // Every access through the indexer goes through the overlay, so interfaces that
                // share a block read and write the same table.
                return this.ConfigMaster.TranslateInterface(this.CurrentInterface);
            }
        }

        public void MergeOverwriteConfig(ConfigurationContainer cc)
        {
            try
            {
                var tmp_ce = cc.CurrentInterface;
            }
            catch
            {
                System.Threading.Thread.Sleep(500);
                Log.Log("An unknown error occurred when attempting to load the config manager. Attempting to access it again.");
                try
                {
                    var tmp_ce = cc.CurrentInterface;
                }
                catch
                {
                    Log.Log("An unknown error occurred when attempting to load the config manager.");
                }
            }

            // Every block except the current one is copied first, and the current block is copied
            // last. This leaves both containers back on this container's own current interface,
            // or on the last block when that interface has no block (a new container is on 0).
            ushort own = this.current_interface;
            foreach (ushort inf in this.ConfigMaster.BlockInterfaces())
            {
                if (inf == own) continue;
                cc.CurrentInterface = inf;
                CurrentInterface = inf;

                foreach (ushort tagid in cc.GetTags())
                {
                    this[tagid] = cc[tagid];
                }
            }

            // cc is given this container's current interface rather than its own, so cc's previous
            // interface is not restored.
            if (FullConfig.ContainsKey(this.ConfigMaster.TranslateInterface(own)))
            {
                cc.current_interface = own;
                this.CurrentInterface = own;
            }

            foreach (ushort tagid in cc.GetTags())
            {
                this[tagid] = cc[tagid];
            }

            // A null ULE in cc leaves this container's ULE unchanged instead of clearing it.
            if (cc.ULE != null)
            {
                this.ULE = cc.ULE.Clone();
            }
        }

        /// <summary>
        /// Retrieves a deep copy of the ConfigurationContainer class.
        /// </summary>
        public ConfigurationContainer Clone()
        {
            string cn = new string(this.ConfigurationName.ToCharArray());
            var new_config = new ConfigurationContainer(this.ConfigMaster, cn){ Factory = this.Factory, User = this.User };

            ushort old_key = this.CurrentInterface;

            foreach (ushort inf in this.ConfigMaster.BlockInterfaces())
            {
                new_config.CurrentInterface = inf;
                this.CurrentInterface = inf;

                // Only valid tags are copied. The indexer clones on both get and set, so the copy
                // shares no TagContainer with the source.
                foreach (UInt16 tagid in this.GetTags())
                {
                    new_config[tagid] = this[tagid];
                }
            }
            this.CurrentInterface = old_key;
            new_config.CurrentInterface = old_key;

            if (this.ULE != null)
            {
                new_config.ULE = this.ULE.Clone();
            }

            return new_config;
        }

        /// <summary>
        /// Takes a configuration and removes the values from it that are the same in us.
        /// </summary>
        /// <param name="cc">Configuration file to differential this config with.</param>
        /// <returns>A deep copy of the configuration with only the different values set.</returns>
        public ConfigurationContainer GetDifferencesFrom(ConfigurationContainer cc)
        {
            // So basically we want to create a configuration, then copy all of the current values into it. Then we will walk through all of the values and no set anythat is equal.

            // This doesn't guarantee equal configurations but does set a filename. So it is needed to avoid the permalock state accessing the User/Factory configurations.
            string cn = String.Format("Delta of {0} from {1}", this.ConfigurationName, cc.ConfigurationName);
            ConfigurationContainer cloneciTest = new ConfigurationContainer(this.ConfigMaster, cn);

            ushort current_inf = this.CurrentInterface;
            ushort compare_inf = cc.CurrentInterface;

            foreach (ushort inf in FullConfig.Keys)
            {
                foreach (ushort tagID in FullConfig[inf].Keys)
                {
                    TagContainer tc = FullConfig[inf][tagID].Clone();
                    // cc must have a table for every block interface in this container, or this
                    // indexer throws.
                    if (cc.FullConfig[inf].ContainsKey(tagID))
                    {
                        // Tags that compare equal are left out. Tags that differ, or that are
                        // absent from cc, are kept as clones of this container's value.
                        if (cc.FullConfig[inf][tagID].CompareTo(tc)!=0)
                        {
                            cloneciTest.CurrentInterface = inf;
                            cloneciTest.FullConfig[inf].Add(tagID, tc);
                        }
                    }
                    else
                    {
                        cloneciTest.CurrentInterface = inf;
                        cloneciTest.FullConfig[inf].Add(tagID, tc);
                    }
                }
            }

            // The delta counts as factory or user if either source is, which is needed to reach
            // those configurations.
            if (this.Factory || cc.Factory)
            {
                cloneciTest.Factory = true;
            }
            if (this.User || cc.User)
            {
                cloneciTest.User = true;
            }

            cc.CurrentInterface = compare_inf;
            this.CurrentInterface = current_inf;
            cloneciTest.CurrentInterface = current_inf;

            // Return our difference
            return cloneciTest;
        }

        /// <summary>
        /// Gets the valid tags for this configuration.
        /// </summary>
        /// <returns>List of TagIDs valid for this configuration.</returns>
        public List<ushort> GetTags()
        {
            List<UInt16> ret_val = new List<ushort>();
            foreach (UInt16 tagID in FullConfig[this.InternalInterface].Keys)
            {
                if (FullConfig[this.InternalInterface][tagID].Valid)
                {
                    ret_val.Add(tagID);
                }
            }
            return ret_val;
        }

        /// <summary>
        /// Gets the valid tags for this configuration.
        /// </summary>
        /// <returns>List of TagIDs valid for this configuration.</returns>
        public List<ushort> GetAllTags()
        {
            List<UInt16> ret_val = new List<ushort>();
            foreach (UInt16 inf in FullConfig.Keys)
            {
                foreach (UInt16 tagID in FullConfig[inf].Keys)
                {
                    if (!ret_val.Contains(tagID) && FullConfig[inf][tagID].Valid)
                    {
                        ret_val.Add(tagID);
                    }
                }
            }
            return ret_val;
        }

        /// <summary>
        /// This sets the current tag item's value. IE a TagItem with String, will take an InterfaceTag or a String.
        /// </summary>
        /// <param name="inf">The interface of the tag.</param>
        /// <param name="tc">TagContainer holding the tag value.</param>
        public void SetInterfaceTagItem(UInt16 inf, TagContainer tc)
        {
            inf = this.ConfigMaster.TranslateInterface(inf);

            // Stores a clone, so later changes to the caller's container don't reach this
            // configuration.
            if (FullConfig[inf].ContainsKey(tc.TagID))
            {
                FullConfig[inf][tc.TagID] = tc.Clone();
            }
            else
            {
                FullConfig[inf].Add(tc.TagID, tc.Clone());
            }
        }

        /// <summary>
        /// Retrieves a TagContainer corresponding to the TagItemDetails called TagID.
        /// </summary>
        /// <param name="inf">The interface of the tag.</param>
        /// <param name="tagID">The desired TagID.</param>
        /// <returns>Requested TagContainer</returns>
        public TagContainer GetInterfaceTagItem(UInt16 inf, UInt16 tagID)
        {
            TagContainer ret_val = null;

            inf = this.ConfigMaster.TranslateInterface(inf);

            if (FullConfig.ContainsKey(inf) && FullConfig[inf].ContainsKey(tagID))
            {
                // A missing tag or block returns null instead of throwing. The result is a clone,
                // so editing it doesn't change the stored value.
                ret_val = FullConfig[inf][tagID].Clone();
            }

            return ret_val;
        }

        /// <summary>
        /// Get and Set a tag based on the tagID
        /// </summary>
        /// <param name="tagID"></param>
        /// <returns></returns>
        public TagContainer this[UInt16 tagID]
        {
            get { return this.GetInterfaceTagItem(this.current_interface, tagID); }
            set { this.SetInterfaceTagItem(this.current_interface, value); }
        }
    }
}
