/*
 * Implements the scanner abstraction without any device: the ScannerFiles passed in supply the
 * configuration manager, picture, revoked keys and identity strings, and one working configuration
 * is kept in memory. LoadScanner has to run before the interface, information and full-config
 * members, because it creates that working configuration and they read its CurrentInterface.
 * Interface changes and SetFullConfig only alter this in-memory copy, and GetFullConfig builds its
 * Active container from it. Members that would talk to hardware throw NotSupportedException, the
 * connected state always reads false, and Dispose releases the picture and clears the file
 * details.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Scanalyzer
{
    /// <summary>
    /// A scanner plugin that uses a MCF to read and write config, but
    /// doesn't actually talk to a physical scanner.
    /// </summary>
    public class ConfigOnlyScanner : ScannerAbstraction, IDisposable
    {
        Logger Log;
        /// <summary>
        /// Kept as handed to the constructor; Dispose disposes its picture and nulls its members.
        /// </summary>
        private ScannerFiles _ScannerDetails;
        /// <summary>
        /// Null until LoadScanner runs, so any member that reads CurrentInterface or tags from it
        /// throws NullReferenceException if called earlier.
        /// </summary>
        private ConfigurationContainer _CurrentConfig;

        /// <summary>
        /// Only stores the files; no working configuration exists until LoadScanner is called.
        /// </summary>
        public ConfigOnlyScanner(ScannerFiles sf)
        {
            Log = new Logger("BasicFRSScanner");
            _ScannerDetails = sf;
        }

        #region ScannerAbstraction Members

        // Kind of a hack
        public List<string> GetEventLog(bool raw)
        {
            // There is no device log to read, so an empty list comes back whatever raw is.
            return new List<string>();
        }

        public void LoadScanner()
        {
            // The first block interface becomes the starting interface; an empty list makes this
            // indexing throw.
            ushort defaultInterface = this._ScannerDetails.ScannerConfiguration.BlockInterfaces()[0];
            // The working copy starts as the default configuration and holds defaults until
            // SetCurrentInterface or SetFullConfig change it.
            this._CurrentConfig = this._ScannerDetails.ScannerConfiguration.GetDefaultConfiguration();
            this._CurrentConfig.CurrentInterface = defaultInterface;
            this._CurrentConfig.ConfigurationName = "Current " + this.ConfigManager.Product;
        }

        public List<InterfaceDescriptor> GetAllInterfaces()
        {
            List<InterfaceDescriptor> ret = new List<InterfaceDescriptor>();
            // Lists every interface key, not only the block interfaces, each paired with its name
            // from InterfaceToNames.
            foreach (ushort key in this._ScannerDetails.ScannerConfiguration.Interfaces())
            {
                InterfaceDescriptor id = new InterfaceDescriptor();
                id.InterfaceName = this._ScannerDetails.ScannerConfiguration.InterfaceToNames[key];
                id.InterfaceID = key;
                ret.Add(id);
            }
            return ret;
        }

        public InterfaceDescriptor GetCurrentInterface()
        {
            InterfaceDescriptor ret = new InterfaceDescriptor();
            ConfigurationItemManager cim = this._ScannerDetails.ScannerConfiguration;
            ret.InterfaceName = cim.InterfaceToNames[this._CurrentConfig.CurrentInterface];
            ret.InterfaceID = this._CurrentConfig.CurrentInterface;

            return ret;
        }

        public bool SetCurrentInterface(InterfaceDescriptor changeToInterface)
        {
            // The new interface is recorded both as CurrentInterface and as tag 1, so the choice
            // also travels with the tags that GetFullConfig copies into Active.
            this._CurrentConfig.CurrentInterface = changeToInterface.InterfaceID;

            byte[] idString = BitConverter.GetBytes(changeToInterface.InterfaceID);

            // BitConverter yields host byte order; reversing on little-endian hosts stores the ID
            // big-endian, e.g. interface 0x0102 becomes the bytes 01 02 on any host.
            if (BitConverter.IsLittleEndian) Array.Reverse(idString);

            TagContainer tc = new TagContainer((ushort)1, idString);
            this._CurrentConfig[1] = tc;

            // Always reports success; the ID is not checked against the available interfaces.
            return true;
        }

        public Dictionary<string, string> GetScannerInformation()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            ConfigurationItemManager cim = this._ScannerDetails.ScannerConfiguration;
            // Fixed to False because this scanner never connects; the other entries come from the
            // selected scanner files and the working interface.
            ret.Add("Is Connected?", false.ToString());
            ret.Add("Scanner", this._ScannerDetails.ScannerSelect.Type_String);
            ret.Add("Version", this._ScannerDetails.ScannerSelect.Version_String);
            ret.Add("Scale", this._ScannerDetails.ScannerSelect.DoesScannerHaveScale.ToString());
            ret.Add("Interface", cim.InterfaceToNames[this._CurrentConfig.CurrentInterface]);
            return ret;
        }

        public System.Drawing.Image GetImage()
        {
            // Returns the stored image itself, so after Dispose the caller holds a disposed image
            // and the property is null.
            return this._ScannerDetails.Picture;
        }

        public void Dispose()
        {
            // The null check on Picture guards the whole cleanup, so a second Dispose does
            // nothing, and details whose picture was already null are left untouched.
            if (this._ScannerDetails.Picture != null)
            {
                this._ScannerDetails.Picture.Dispose();
                this._ScannerDetails.Picture = null;
                this._ScannerDetails.ScannerConfiguration = null;
                this._ScannerDetails.ScannerSelect = null;
                this._ScannerDetails.EVTFile.Clear();
                this._ScannerDetails.EVTFile = null;

                // Also clears the static scanner information that ScannerIdentifier keeps from its
                // last version read.
                ScannerIdentifier.LastScannerInformation = null;
            }
        }

        public ConfigurationItemManager ConfigManager
        {
            get { return this._ScannerDetails.ScannerConfiguration; }
        }

        public RevokedSecurityKeysReader RevokedKeysReader
        {
            get { return this._ScannerDetails.RevokedKeys; }
        }

        public FirmwareDownloader GetFirmwareDownloader(bool BootloaderRecovery)
        {
            throw new NotSupportedException();
        }

        public string GetStat(byte b)
        {
            throw new NotSupportedException();
        }

        public ConfigurationContainer GetDefaultConfig()
        {
            this.GetCurrentInterface();
            // Each call builds a fresh default configuration stamped with the working interface;
            // the working configuration itself is not changed.
            ConfigurationContainer ret = this._ScannerDetails.ScannerConfiguration.GetDefaultConfiguration();
            ret.CurrentInterface = this._CurrentConfig.CurrentInterface;
            return ret;
        }

        public ConfigurationContainer GetMasterConfig()
        {
            this.GetCurrentInterface();
            ConfigurationContainer ret = this._ScannerDetails.ScannerConfiguration.GetMasterConfiguration();
            ret.CurrentInterface = this._CurrentConfig.CurrentInterface;
            return ret;
        }

        public ComplexConfigContainer GetFullConfig()
        {
            ComplexConfigContainer ret = new ComplexConfigContainer();
            InterfaceDescriptor currentInterface = this.GetCurrentInterface();
            // One default configuration is the source for both the User and the Factory clones
            // below.
            ConfigurationContainer temp = this.ConfigManager.GetDefaultConfiguration();

            //We should only add in User Info if we have bootloader mode.
            if (ScannerInformation.DoesNotHaveBootLoaderMode(this._ScannerDetails.ScannerConfiguration.Product))
            {
                // User is filled only when the product check returns true; otherwise it keeps
                // whatever value a new ComplexConfigContainer starts with.
                ret.User = temp.Clone();
                ret.User.ConfigurationName = "User Defaults: " + this.ConfigManager.Product;
                ret.User.User = true;
                ret.User.CurrentInterface = this._CurrentConfig.CurrentInterface;
            }

            ret.Factory = temp.Clone();
            ret.Factory.ConfigurationName = "Factory Defaults: " + this.ConfigManager.Product;
            ret.Factory.User = true;
            ret.Factory.CurrentInterface = this._CurrentConfig.CurrentInterface;

            // Active starts blank, named after product and interface, and then receives each tag
            // of the working configuration, so it shows every change made through
            // SetCurrentInterface or SetFullConfig.
            ret.Active = this.ConfigManager.GetBlankConfiguration("Active " + this.ConfigManager.Product + " " + currentInterface.InterfaceName);
            ret.Active.User = true;
            ret.Active.CurrentInterface = this._CurrentConfig.CurrentInterface;
            foreach (ushort key in this._CurrentConfig.GetTags())
            {
                ret.Active[key] = this._CurrentConfig[key];
            }

            return ret;
        }

        public void SetFullConfig(ConfigurationContainer cc)
        {
            // Items from cc overwrite matching ones in the working configuration, and the next
            // GetFullConfig shows them in Active.
            this._CurrentConfig.MergeOverwriteConfig(cc);
        }

        /// <summary>
        /// The getter always returns false while the setter forwards the value to the main window's
        /// scanner, so setting it never changes what this getter reads.
        /// </summary>
        bool ScannerAbstraction.IsConnected
        {
            get
            {
                return false;
            }
            set
            {
                MasterMDI.GetMasterMDI.Scanner.IsConnected = value;
            }
        }

        public bool SendSecureMessage(string message, ref string response, int timeout = 0)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        /// <summary>
        /// No port exists here, so this and the other device commands below throw
        /// NotSupportedException.
        /// </summary>
        public bool DownloadSyncCmdResponse(List<ByteMessage> cmds, List<ByteMessage> responses, bool enterBootloaderMode, bool ignore_errors)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        public void ResetScanner(bool BootLoaderMode)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        public void Reconnect()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        public BootCommandsNameSpace.InterfaceParameters EnterBootloaderMode(bool BootloaderRecovery)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        public void DoDisconnect(bool reset)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members


        public void getSelftestStatus()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ScannerAbstraction Members

        public List<string> GetEnhancedStatsLog()
        {
            throw new NotSupportedException();
        }

        public List<string> GetEnhancedEventLog()
        {
            throw new NotSupportedException();
        }

        public void UserMessageWindow(string msg, int delay)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
