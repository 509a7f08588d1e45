/*
 * Drives one scanner over a serial test port: it reads version, interface, configuration, event
 * logs and statistics, writes configuration and feature keys, downloads firmware, and resets or
 * disconnects the scanner. Every exchange goes through SendCommandResponse, which locks on the
 * instance, writes through the PortHandler, and may resend, re-enter extended test-port mode or
 * close the main windows when the scanner stops answering. Long jobs run through BackgroundLoading
 * and pass data in instance fields: GetFullConfig reads what InternalGetAllConfig leaves in the
 * configuration fields and ULEScript, and SetFullConfig hands its container to SetAllConfig
 * through ActiveConfigValue. The RS232Port is kept beside the PortHandler so baud rate and the
 * RTS/DTR lines can be changed around bootloader entry and reset. Shared state in
 * TestPortCommands.InExtendedFormatMode, PortHandler statics and MasterMDI is read and changed
 * along the way.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Text;

using Scanalyzer.Base_Generics;


using Scanalyzer;
using Scanalyzer.BootCommandsNameSpace;
using Scanalyzer.TestPortCommandsNameSpace;
namespace Scanalyzer
{
    /// <summary>
    /// One instance per connected scanner. It owns the two ports passed to its constructor until
    /// Dispose releases them.
    /// </summary>
    public class BasicFRSScanner : ScannerAbstraction, IDisposable
    {
        public delegate void ScannerReconnect();
        //=====================================Class Locals=============================================
        private Logger Log { get; set; }

        /// <summary>
        /// InternalGetAllConfig fills these, and GetFullConfig clones and then clears them.
        /// ActiveConfigValue also carries SetFullConfig's container into SetAllConfig, so the two
        /// jobs must not overlap.
        /// </summary>
        ConfigurationContainer FactoryConfigValue, UserConfigValue, ActiveConfigValue;
        /// <summary>
        /// Set by ReadULEScript. GetFullConfig clones it into each container it returns and then
        /// clears it.
        /// </summary>
        ConfigurationULE ULEScript;
        /// <summary>
        /// Rebuilt from empty by each LoadScannerInformation. getScannerInfo and GetAllInterfaces
        /// read its "Scanner" key.
        /// </summary>
        Dictionary<string, string> ScannerInfo;
        /// <summary>
        /// Need to use RS232 for whole class so we can switch to correct Baud rate during bootloader mode.
        /// The _port class only know about 1 baud rate all others must be defaulted to 19200.
        /// </summary>
		private RS232Port _RS232Port;
        /// <summary>
        /// _Port is still used to Send/Receive messages
        /// </summary>
		private PortHandler _Port;
		/// <summary>
		/// Source of the configuration manager, picture, revoked keys, event text file and scanner
		/// selection used throughout this class.
		/// </summary>
		private ScannerFiles _ScannerDetails;

		/// <summary>
		/// Set by the constructor or by EnterBootloaderMode. DoDisconnect uses it to choose
		/// ResetSystem over ResetScanner, then clears it.
		/// </summary>
		private bool BootloadMode;
        //==========================================================================================
        public ScannerReconnect scannerReconnect;

        /// <summary>
        /// Print the current scanner information to the console
        /// </summary>
        /// <returns></returns>
        public string getScannerInfo()
        {
            // The lookup throws when ScannerInfo is null or lacks "Scanner". The catch waits 2 s,
            // reloads the information on this thread and tries the key once more.
            try
            {
                return ScannerInfo["Scanner"];
            }
            catch
            {
                Log.Log("Error: BasicFRSScanner.cs: Scanner info did not return correctly.  Trying again.");
                Thread.Sleep(2000);
                // This call is synchronous, unlike GetScannerInformation, so the second lookup
                // sees the new dictionary.
                LoadScannerInformation();
                try
                {
                    return ScannerInfo["Scanner"];
                }
                catch 
                {
                    Log.Log("Error: BasicFRSScanner.cs: Scanner info did not return correctly.");
                    MessageBox.Show("Sorry: An unknown problem has occurred. Please restart Scanalyzer and try again.  ", "Scanner Information Problem!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
                }
                // Reached only after both lookups failed and the topmost dialog was dismissed.
                return null;
            }
            
        }

		/// <summary>
		/// Stores the ports as given without opening them. Bootloader=true records that the scanner
		/// is already in bootloader mode, so a later DoDisconnect sends ResetSystem.
		/// </summary>
		public BasicFRSScanner(PortHandler ph, ScannerFiles sf, RS232Port rs232port, bool Bootloader=false)
		{
            Log = new Logger(this);
            //-------------------------------
			_Port = ph;
			_ScannerDetails = sf;

            _RS232Port = rs232port;
            BootloadMode = Bootloader;
		}

        
        /// <summary>
        /// After this, IsConnected reports false and SendCommandResponse fails with a null-port
        /// log. Each reference is nulled, so a second call does nothing to the ports.
        /// </summary>
        public void Dispose()
        {
                if (_Port != null)
                {
                    _Port.Dispose();
                    _Port = null;
                }

                if (_RS232Port != null)
                {
                    _RS232Port.Dispose();
                    _RS232Port = null;
                }

                if (_ScannerDetails != null)
                {
                    _ScannerDetails = null;
                }
            
            // Clears the shared last-scanner record that LoadScannerInformation and HasFeatureKeys
            // read. Both need it set again before they run.
            ScannerIdentifier.LastScannerInformation = null;
        }

        #region Scanner Configuration
        /// <summary>
        /// Stamps the scanner's current interface on the default configuration. A failed interface
        /// read gives null, and the InterfaceID access then throws into the catch, so the method
        /// returns null.
        /// </summary>
        public ConfigurationContainer GetDefaultConfig()
        {
            ConfigurationContainer CC;
            try
            {
                InterfaceDescriptor currInterface = GetCurrentInterface();

                CC = _ScannerDetails.ScannerConfiguration.GetDefaultConfiguration();
                CC.CurrentInterface = currInterface.InterfaceID;

            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
            return CC;
        }
        /// <summary>
        /// A configuration made up of all default except hardware unique items.
        /// </summary>
        /// <returns></returns>
        public ConfigurationContainer GetMasterConfig()
        {
            // Same shape as GetDefaultConfig, but a failed interface read is checked explicitly
            // and returns null before the manager is asked.
            ConfigurationContainer CC;
            InterfaceDescriptor currInterface = GetCurrentInterface();
            if (currInterface == null)
            {
                return null;
            }

            CC = _ScannerDetails.ScannerConfiguration.GetMasterConfiguration();
            CC.CurrentInterface = currInterface.InterfaceID;
            return CC;
        }
        /// <summary>
        /// GetAllConfig, SetAllConfig ideal candidates for multi-threading
        /// </summary>
        /// <returns></returns>
        public ComplexConfigContainer GetFullConfig()
        {
            ComplexConfigContainer returnConfig = new ComplexConfigContainer();
            // InternalGetAllConfig reads every block interface and leaves its results in the
            // configuration fields and ULEScript, which are read below once Start returns.
            BackgroundLoading getAllConfigbackground = new BackgroundLoading(
                                new BackgroundLoading.RunFunction(InternalGetAllConfig));

            getAllConfigbackground.Start();

            // Each container is cloned so the caller owns independent copies. The ULE script is
            // cloned separately per container. Any field that InternalGetAllConfig left null is
            // skipped, and only one of Factory or User is filled by it, depending on the product.
            if (FactoryConfigValue != null)
            {
                returnConfig.Factory = FactoryConfigValue.Clone();

                if (ULEScript != null)
                    returnConfig.Factory.ULE = ULEScript.Clone();
            }

            if (UserConfigValue != null)
            {
                returnConfig.User = UserConfigValue.Clone();

                if (ULEScript != null)
                    returnConfig.User.ULE = ULEScript.Clone();
            }

            if (ActiveConfigValue != null)
            {
                returnConfig.Active = ActiveConfigValue.Clone();

                if (ULEScript != null)
                    returnConfig.Active.ULE = ULEScript.Clone();
            }

            // Clearing every field stops a later call from returning this read's data if the next
            // read returns early.
            ULEScript = null;
            FactoryConfigValue = null;
            UserConfigValue = null;
            ActiveConfigValue = null;
            return returnConfig;
        }

        public void SetFullConfig(ConfigurationContainer cc)
        {
            // SetAllConfig takes its container from this field; the field is cleared again once
            // Start returns.
            ActiveConfigValue = cc;
            BackgroundLoading setAllConfigbackground = new BackgroundLoading(
                                new BackgroundLoading.RunFunction(SetAllConfig));

            setAllConfigbackground.Start();
            ActiveConfigValue = null;
        }
        #endregion Scanner Configuration

        #region Feature to Scanner Mappings

        public ConfigurationItemManager ConfigManager
        {
            get { return _ScannerDetails.ScannerConfiguration; }
        }

        public RevokedSecurityKeysReader RevokedKeysReader
        {
            get { return _ScannerDetails.RevokedKeys; }
        }

        /// <summary>
        /// tell us if command is restricted.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool IsRestrictedCommand(uint cmd)
        {
            // these are the restricted commands period.  So doesn't matter what user his checking for.
            Dictionary<uint, string> restricted_cmds = new Dictionary<uint, string>()
            { 
                                            {0x0270,      "Feature key."},
                                            {0x0240,       "Serial Number and Model Number Operations."},
                                            {0x10099,     "Change SP to ORT."}
            };

            // Matching is by exact value: 0x0240 is restricted but 0x0241 is not. The table is
            // rebuilt on every call.
            return restricted_cmds.ContainsKey(cmd);
        }

        /// <summary>
        /// A message counts as secured when its command is restricted, or when it is command 0x10
        /// and either the tag built from data bytes 4 to 7 is restricted or the written
        /// configuration tag is marked sealed or centralized.
        /// </summary>
        public bool IsCmdAsecuredMessage(ByteMessage bm)
        {
            bool retValue = false;


            int size = bm.DataBytes.Length;
           
            // The raw bytes are copied and wrapped so the command number and data bytes can be
            // read by index.
            TestPortCommands testPortMsg = new TestPortCommands(new MglMessage(new ByteMessage(bm)));

            if (IsRestrictedCommand(testPortMsg.Command))
            {
                retValue = true;
            }
            else if (testPortMsg.Command == 0x10)
            {
                // the 4 bytes we need 
                byte[] TagItemHi = testPortMsg.GetDataBytesAtIndex(4, 2);
                // Bytes 4–5 form the high pair and bytes 6–7 the low pair. Byte 6 alone is the
                // last byte for the three-byte case.
                byte[] TagItemLow = testPortMsg.GetDataBytesAtIndex(6, 2);
                byte[] TagItemLastByte = testPortMsg.GetDataBytesAtIndex(6, 1);
                byte[] tagItem = null;

                if (TagItemLow[0] == 0)   // handle special case where tag itme is only 3 bytes.  Writing special tags to 4th byte is not allowed.
                {
                    // Bytes 4 to 7 are kept in order, then reversed, so that BitConverter on a
                    // little-endian host reads them big-endian. For example, data 00 01 00 99
                    // gives 0x00010099, which is restricted.
                    tagItem = new byte[TagItemHi.Length + TagItemLow.Length];
                    Buffer.BlockCopy(TagItemHi, 0, tagItem, 0, TagItemHi.Length);
                    Buffer.BlockCopy(TagItemLow, 0, tagItem, TagItemHi.Length, TagItemLow.Length);
                    Array.Reverse(tagItem);
                }
                else
                {
                    // Byte 6 goes to position 3 and position 2 stays zero. For example, data 00 01
                    // 05 07 gives 00 01 00 05, which reads as 0x00010005.
                    tagItem = new byte[TagItemHi.Length + TagItemLow.Length];
                    Buffer.BlockCopy(TagItemHi, 0, tagItem, 0, TagItemHi.Length);
                    Buffer.BlockCopy(TagItemLastByte, 0, tagItem, 3, TagItemLastByte.Length);
                    Array.Reverse(tagItem);
                }


                uint cmd4Bytes = BitConverter.ToUInt32(tagItem, 0);
                if (IsRestrictedCommand(cmd4Bytes))
                {
                    retValue = true;
                }

                // The same message is parsed again as a configuration write. Only a tag found in
                // TagItems can add the sealed or centralized check; an unknown tag leaves the
                // result unchanged.
                WriteConfig writeConfigMsg = new WriteConfig(testPortMsg);
                ushort wroteingConfigTag = writeConfigMsg.ConfigItem;

                if (_ScannerDetails.ScannerConfiguration.TagItems.ContainsKey(wroteingConfigTag))
                {
                    TagItemDetails td = _ScannerDetails.ScannerConfiguration.TagItems[wroteingConfigTag];
                    if ((td.AccessSealed) || (td.AccessCentralized))
                    {
                        retValue = true;
                    }
                }

            }
            return retValue;
        }
        #endregion Feature to Scanner Mappings
        #region Initial Scanner Information
        /// <summary>
        /// Shared main window; SendCommandResponse reads its disconnectAndResetClicked flag to
        /// lengthen the timeout.
        /// </summary>
        MasterMDI mmdi = MasterMDI.GetMasterMDI;
        /// <summary>
        /// These fields carry UserMessageWindow's arguments to ShowMessageWindow on the background
        /// job. A second call overwrites them for any job that has not read them yet.
        /// </summary>
        string tempUserMessage = "";
        int tempShowMessageDelay;

        public void UserMessageWindow(string msg, int delay)
        {
            tempUserMessage = msg;
            tempShowMessageDelay = delay;
            BackgroundLoading getUserMessage = new BackgroundLoading(
                                new BackgroundLoading.RunFunction(ShowMessageWindow));
            getUserMessage.Start();
        }

        void ShowMessageWindow()
        {
            LoadingScreen.SetInformationText(tempUserMessage);
            LoadingScreen.TopLevel = true;
            // Holds the background job for the given number of milliseconds after the text is set.
            Thread.Sleep(tempShowMessageDelay);
        }

        /// <summary>
        /// GetScannerInformation and LoadScannerInformation ideal for multi-threading
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetScannerInformation()
        {
            // LoadScannerInformation replaces ScannerInfo as it runs.
            BackgroundLoading getScannerInfo = new BackgroundLoading(
                                new BackgroundLoading.RunFunction(LoadScannerInformation));
            getScannerInfo.Start();
            // Returns whatever the field holds once Start returns. A load that stopped early
            // leaves a dictionary with fewer keys, or an empty one.
            return ScannerInfo;
        }

        /// <summary>
        /// Limits the non-responsive dialog in SendCommandResponse to one showing per scanner
        /// object; nothing in this class resets it.
        /// </summary>
        int nonResponseiveErrorMessageDeliveredCount;
        private void LoadScannerInformation()
        {
            LoadingScreen.SetInformationText("Loading Scanner Version...");
            // A fresh dictionary is created before any exchange, so a failed version read leaves
            // it empty rather than stale.
            ScannerInfo = new Dictionary<string, string>();

            ByteMessage BM = new ByteMessage();
            if (SendCommandResponse(new ReadVersion(), BM))
            {
				// A BEL reply gets one retry. If the second reply is still BEL, nothing is added.
				if(BM.IsBEL)
				{
					SendCommandResponse(new ReadVersion(), BM);
				}

				if(!BM.IsBEL)
				{
					ReadVersionResponse RVResponse = new ReadVersionResponse(BM);	

					InterfaceDescriptor id = GetCurrentInterface();					
                    // An unreadable interface returns with the dictionary still empty.
                    if (id == null)
                    {
                        return;
                    }

                    // Needs ScannerIdentifier.LastScannerInformation to be set; Dispose clears it.
                    ScannerInformation lastSI = ScannerIdentifier.LastScannerInformation;
                    ScannerInfo.Add("Scanner", lastSI.ScannerType);
                    ScannerInfo.Add("Scale", lastSI.HasScale.ToString()); 

					// The version number is formatted as four hex digits, and those digits are
					// then read as hex-encoded ASCII to give the version text.
					ScannerInfo.Add("Version", SupportFunctions.HEXAsciiToString(RVResponse.SoftwareVersionNumber.ToString("X4")));
                    ScannerInfo.Add("Interface", id.InterfaceName);                    
                    // GetConfiguration, GetModel, GetSerial and GetBoardSerial each send their own
                    // command and return failure text instead of throwing, so these keys are
                    // always added.
                    ScannerInfo.Add("Configuration", GetConfiguration());					
                    ScannerInfo.Add("ScannerType", RVResponse.ScannerType.ToString("X4"));					
                    ScannerInfo.Add("ROM", RVResponse.ApplicationCode);					
                    ScannerInfo.Add("Comet", RVResponse.CometROMNumber);					
                    ScannerInfo.Add("CPLD", RVResponse.CPLDRevisionNumber.ToString("X4"));					
                    ScannerInfo.Add("MCF", RVResponse.R99VersionForMCF);					
                    ScannerInfo.Add("Scale IF", RVResponse.ScaleInterfaceHardware.ToString("X4"));
                    ScannerInfo.Add("Model", GetModel());					
                    ScannerInfo.Add("Serial", GetSerial());
                    ScannerInfo.Add("Board", GetBoardSerial());
                    ScannerInfo.Add("Is Connected?", "True"); // added for convenience.
                    //-------------------------------
                    // Special TEST case, normal user will not see these.
                    if(ScannerInformation.DoesNotHaveBootLoaderMode(_ScannerDetails.ScannerConfiguration.Product)) 
                    {
                        // Only for products without bootloader mode. A parse error is swallowed,
                        // so the "Configuration Marker" key may be absent.
                        if (SendCommandResponse(new MosaicConfigTouch(), BM))
                        {
                            try
                            {
                                MosaicConfigTouchResponse MCTR = new MosaicConfigTouchResponse(BM);
                                ScannerInfo.Add("Configuration Marker", MCTR.ConfigurationStatus);
                            }
                            catch (Exception) { }
                        }
                    }
                    //------------------------------- Get Compile Date
                    ReadMemory RM = new ReadMemory(RVResponse.CompileTimeStringAddress, 0x0060);    // 96 bytes
                    // Reads 0x60 bytes at the address reported in the version reply and shows them
                    // as text.
                    if (SendCommandResponse(RM, BM))
                    {
                        ReadMemoryResponse RMresponse = new ReadMemoryResponse(BM);
                        ScannerInfo.Add("Compile Time", SupportFunctions.BytesToDisplayString(RMresponse.MemoryBytes)); 
                    }
				}
            }
        }

        /// <summary>
        /// Maps each interface ID from ConfigManager to its name. IDs without a name are left out
        /// of the result, collected for a warning, and optionally removed from the settings store.
        /// </summary>
        public List<InterfaceDescriptor> GetAllInterfaces()
        {

            int InvalidInterfaceCount = 0;

            List<string> invalidInterfaces = new List<string>();
			List<InterfaceDescriptor> validIDs = new List<InterfaceDescriptor>();

            foreach (ushort interfaceID in ConfigManager.Interfaces())
            {
				InterfaceDescriptor ID = new InterfaceDescriptor();
                try
				{
					ID.InterfaceName = ConfigManager.InterfaceToNames[interfaceID];
					ID.InterfaceID = interfaceID;
					validIDs.Add(ID);
				}
                catch(Exception injEx)
                {
                    // The ID is formatted as upper-case hex padded to four digits, so 0x2A becomes
                    // "002A". This is the value name deleted under InterfaceOverlay.
                    string val = interfaceID.ToString("X").PadLeft(4,'0');
                    invalidInterfaces.Add(val);
                    InvalidInterfaceCount++;
                    Log.Log("Registry interface value does not match what app code expects. /n/n" + injEx);
                }
            }
            // On OK, each bad value is deleted under Scanners\<scanner>\InterfaceOverlay. The
            // application restarts only if every deletion reported success. On Cancel, the valid
            // list is returned.
            if (InvalidInterfaceCount > 0)
            {
                StringBuilder warningMsg = new StringBuilder();
                warningMsg.Append("The registry contains " + InvalidInterfaceCount + " interface value(s) not recognized by the scanner app code!  Scanalyzer must be restarted to fix it.");
                warningMsg.Append("\nWe apologize for any inconvenience! Click OK to restart now.\n");
                foreach (string value in invalidInterfaces)
                {
                    warningMsg.Append("\t\t value: " + value + "\n");
                }
                DialogResult restartRSResult = MessageBox.Show(warningMsg.ToString(), "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
                // Requires ScannerInfo to hold "Scanner". This lookup sits outside the try block.
                string scannerName = ScannerInfo["Scanner"];
                DataSaver ds = new DataSaver();
                if (restartRSResult == DialogResult.OK)
                {
                    try
                    {
                        StringBuilder registryPath = new StringBuilder("Scanners" + "\\" + scannerName + "\\" + "InterfaceOverlay");
                        int total = 0;
                        int count = 0;
                        int ccount = 0;
                        foreach (string key in invalidInterfaces)
                        {
                            ccount++;
                            bool result = ds.DelRegKeyValues(registryPath.ToString(), key);
                            if (result == true)
                            {
                                count++;
                            }
                            else if (result == false)
                            {
                                total++;
                            }
                            else
                            {
                                Log.Log("Something went wrong and the value was not removed @ " + registryPath.ToString() + "with value: " + key);
                            }
                        }
                        // count equals ccount only when every deletion returned true.
                        if (count == ccount)
                        {
                            // Restart starts a new instance, and Exit then ends this one.
                            Application.Restart();
                            Environment.Exit(0);
                        }
                    }
                    catch (Exception except)
                    {
                        MessageBox.Show("Something went wrong in the attempted fix! Contact support by clicking the help menu above." + except);

                    }
                }
            }
            return validIDs;
        }

        /// <summary>
        /// Returns null when ReadInterface fails. An ID with no known name is replaced by
        /// RS232_DEBUG with ID 1 so the user can continue.
        /// </summary>
        public InterfaceDescriptor GetCurrentInterface()
        {
            LoadingScreen.SetInformationText("Reading Current Interface Descriptor...");
            ByteMessage BM = new ByteMessage();

			InterfaceDescriptor id= null;
            if (SendCommandResponse(new ReadInterface(), BM))
            {
				id = new InterfaceDescriptor();
				ReadInterfaceResponse RIResponse = new ReadInterfaceResponse(BM);
                bool errSw_Inj = false;
                try
                {
                    // InterfaceToNames throws on an unknown ID; the catch only records that so the
                    // fallback below is used.
                    id.InterfaceName = ConfigManager.InterfaceToNames[RIResponse.InterfaceItem];
                }
                catch 
                {
                    errSw_Inj = true;
                }
                if (errSw_Inj == true)
                {
                    Log.Error("Caught interface value exception.  Set interface to Debug so user could continue.");
                    id.InterfaceName = "RS232_DEBUG";
                    id.InterfaceID = 1;
                }
                else
                {
                    id.InterfaceID = RIResponse.InterfaceItem;
                }
				LoadingScreen.SetInformationText("Current Interface is : " + id.InterfaceName);
            }
            else
            {
                Log.Error("Unable to Read Interface from scanner.");
            }
			return id;
            
        }

        /// <summary>
        /// Change the interface the scanner is using.
        /// </summary>
        /// <param name="changeToInterface"></param>
        public bool SetCurrentInterface(InterfaceDescriptor changeToInterface)
        {
            // The descriptor's name is ignored; only its ID is sent.
            return SetCurrentInterface(changeToInterface.InterfaceID);
        }
        
        /// <summary>
        /// internal method for easily moving to a new interface.
        /// </summary>
        /// <param name="InterfaceID"></param>
        /// <returns></returns>
        private bool SetCurrentInterface(ushort InterfaceID)
        {
            // The name lookup throws for an unknown ID before any command goes out.
            LoadingScreen.SetInformationText("Switching Interfaces to: " + ConfigManager.InterfaceToNames[InterfaceID]);
            bool retValue = false;
            ByteMessage BM = new ByteMessage();
            if (SendCommandResponse(new WriteInterface(InterfaceID), BM))
            {
                // Only an ACK reply counts as success. Any other single-byte reply passes
                // SendCommandResponse but returns false here.
                if (BM.IsACK)
                {

                    LoadingScreen.SetInformationText("Changed Interface to: " + ConfigManager.InterfaceToNames[InterfaceID]);
                    Log.Event("Changed to Interface: {0}", InterfaceID.ToString("X4"));
                    retValue = true;
                    Thread.Sleep(MasterMDI.InterMessageDelay);  // make sure we give the scanner time can react...if we switch baudrates from 230k to 19.2k too quick
                    // we never see the BEL and the response and continue time outs.
                    
                }
            }
            if (retValue == false)
            {
                Log.Error("Failed to Change Interfaces: {0}", InterfaceID.ToString("X4"));
            }
            return retValue;
        }
        #endregion Initial Scanner Information

        #region Load Block Overlay Information
        public void LoadScanner()
        {
            BackgroundLoading loadScannerScanner = new BackgroundLoading(
                                    new BackgroundLoading.RunFunction(InternalLoadScanner));

            // Runs InternalLoadScanner through BackgroundLoading.
            loadScannerScanner.Start();
        }

        private void InternalLoadScanner()
        {

            // Connection state is only logged; the overlay read goes ahead either way.
            if (IsConnected)
            {
                Log.Log("Scanner connected in Load Scanner State.");
            }
            else
            {
                Log.Error("Scanner Not Connected when it should be...");
            }


            // The overlay is read once per ConfigManager; later calls skip it once the manager
            // reports it complete.
            if (!ConfigManager.IsBlockOverlayComplete)
            {
                LoadBlockOverlay();
            }

        }

        /// <summary>
        /// SetBlockOverlay makes a copy of the ConfigManager so it can modify the copy and then 
        ///	atomically replace the original with the copy once the TIP/RING setters are complete.
        /// </summary>
        private void LoadBlockOverlay()
        {
            // The two replies must both arrive, in this order, before the overlay is set. A
            // failure of either returns and leaves the overlay as it was. BM is reused, so the
            // first reply is parsed before the second command overwrites it.
            ByteMessage BM = new ByteMessage();


            
                LoadingScreen.SetInformationText("Reading Valid Interfaces & Block Information ...");
                if (!SendCommandResponse(new ReadInterfaceAndBlockInformation(), BM))
                {
                    Log.Error("ERROR ReadInterfaceAndBlockInformation: {0}", BM);

                    return;
                }
                ReadInterfaceAndBlockInformationResponse RIBIResponse = new ReadInterfaceAndBlockInformationResponse(BM);

                LoadingScreen.SetInformationText("Reading Valid Interfaces and Config Blocks...");
                if (!SendCommandResponse(new ReadValidIFTypesAndConfigBlocks(), BM))
                {
                    Log.Error("ERROR: ReadInterfaceAndBlockInformationResponse: {0}", BM);
                    return;
                }
                ReadValidIFTypesAndConfigBlocksResponse RVTFIBResponse = new ReadValidIFTypesAndConfigBlocksResponse(BM);

                // Both parsed replies are handed over together, so the manager sees interface and
                // block data from the same session.
                ConfigManager.SetBlockOverlay(RIBIResponse, RVTFIBResponse);
            
        }
        #endregion Load Block Overlay Information

        #region FirmWare Methods
        public Image GetImage()
        {
            return _ScannerDetails.Picture;
        }

        /// <summary>
        /// Checks only that both port references exist, not that the scanner answers.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_RS232Port == null)
                {
                    return false;
                }

                if (_Port == null)
                {
                    return false;
                }

                return true;
            }
            set
            {
                // Setting false drops both references without disposing them. Setting true is
                // ignored.
                if (value == false)
                {
                    _RS232Port = null;
                    _Port = null;
                }

            }
        }
        #endregion Firmware Methods

        #region Config Interface calls
        private void WriteConfig(ConfigurationContainer cc)
        {

            // The scanner must already be on cc.CurrentInterface. Otherwise the method logs and
            // writes nothing, because tags are sent to whatever interface the scanner is on.
            InterfaceDescriptor currInterface = GetCurrentInterface();
            if (currInterface == null)
            {
                return;
            }

            // Throws if cc.CurrentInterface has no name in its own manager.
            string interfaceName = cc.ConfigMaster.InterfaceToNames[cc.CurrentInterface];

            string title = string.Format("Writing Configuration {0}:\nInterface: {1}",
                                                         cc.ConfigurationName, interfaceName);

            LoadingScreen.SetInformationText(title);
            if (currInterface.InterfaceID != cc.CurrentInterface)
            {
                Log.Error("WRONG INTERFACE FOR CONFIGURATION! THIS MUST BE SETUP BEFORHAND! ~ ERROR!");
                return;
            }

			// Every tag is written even if earlier ones fail. WriteConfigItem logs failures, and
			// its result is not checked here. Each tag advances the progress bar by one.
			foreach(ushort tag in cc.GetTags())
			{
                TagContainer tagCont = cc[tag];
                WriteConfigItem(tagCont);
				LoadingScreen.IncrementOne();
			}

            // When both flags are set, the factory copy runs before the user copy.
            if (cc.Factory)
            {
                CopyCurrentToFactory();
            }

            if (cc.User)
            {
                CopyCurrentToUser();
            }
        }

		/// <summary>
		/// Writes a single tag item to the scanner at the current interface.
		/// </summary>
		/// <param name="tc"></param>
        private bool WriteConfigItem(TagContainer tc)
        {
            // Returns true only for an ACK. Any other reply is logged with its bytes.
            bool retValue = false;
            Log.Log(tc.ToString());
            ByteMessage BM = new ByteMessage();
            if (SendCommandResponse(new WriteConfig(tc.TagID, tc.Value), BM))
            {
                if (BM.IsACK)
                {
                    retValue = true;
                }
                else
                {
                    Log.Error("ERROR: {0}", tc.ToString());
                    Log.Error("Response : {0}", BM.ToSpacedString());
                }
            }
            BM = null;
            return retValue;
        }

        private ConfigurationContainer ReadConfig()
        {


            // Reads blocks from the current interface into a blank container named "Active
            // <product> <interface>". Returns null when the interface cannot be read or a block
            // read yields no data bytes.
            InterfaceDescriptor ID = GetCurrentInterface();
            if (ID == null)
            {
                return null;
            }

            string rt = "ReadConfig : " + ID.InterfaceName;
            ConfigurationContainer retValue = ConfigManager.GetBlankConfiguration("Active "+ConfigManager.Product+" "+ID.InterfaceName);

            retValue.CurrentInterface = ID.InterfaceID;

            LoadingScreen.SetInformationText(rt);

            ReadConfigurationBlockResponse RCBR = null;

            ByteMessage BM = new ByteMessage();

            List<Byte> totalBytes = new List<byte>();

            bool finished = false;

            // A failed first read is only logged; the loop's DataBytes check then decides whether
            // to abort.
            if (SendCommandResponse(new ReadFirstConfigBlock(), BM))
            {
                Log.Log("Read First Config Block done.");
            }
            else
            {
                Log.Error("FAILED TO READ FIRST CONFIG BLOCK.");
            }

            // Reads blocks until a reply that is not a data message arrives. A reply without data
            // bytes, or a read that failed, aborts and returns null.
            do
            {
                if (BM.DataBytes == null)
                {
                    LoadingScreen.SetInformationText("FAILED :" + rt);
                    LoadingScreen.SetErrorMessage("FAILED :" + rt);
                    Log.Error("FAILED: {0}", rt);
                    return null;
                }

                RCBR = new ReadConfigurationBlockResponse(BM);
                //no need to parse the response anymore. GetConfigItems now does the work of converting data into bytes with some checksum work as well.

                if (RCBR.IsDataMessage)
                {
                    // Block payloads are concatenated in arrival order and parsed into tags only
                    // after the last block.
                    totalBytes.AddRange(RCBR.GetConfigItems);
                    if (SendCommandResponse(new ReadSuccessiveConfigBlock(), BM))
                    {
                        Log.Log("Read Successive Config Block done.");
                    }
                    else
                    {
                        Log.Error("FAILED TO READ Successive CONFIG BLOCK.");
                        // Nulling the data makes the next pass through the loop abort with null.
                        BM.DataBytes = null;
                    }
                }
                else
                {
                    finished = true;
                }
            }
            while (!finished);

            // If no tags can be parsed, the blank container is still returned rather than null.
            List<TagContainer> tags = TagItemDetails.MakeTagsFromBlockRead(totalBytes);
            if (tags == null || tags.Count == 0)
            {
                Log.Error("Failure to convert Block Bytes to Tag Containers.");
            }
            else
            {
                List<string> tc = new List<string>();
                foreach (TagContainer tag in tags)
                {
                    // A tag that appears twice keeps the later value.
                    retValue[tag.TagID] = tag;
                    tc.Add(tag.ToString());
                    LoadingScreen.IncrementOne();
                }

                Log.Log("Start of Tag Item Values:", tc, 30, 5);
            }

            
            return retValue;
        }

        /// <summary>
        /// Method makes it easy to issue a command and know if it was acked or not.
        /// </summary>
        private bool SendCommandAck(ByteMessage send)
        {
            // True only when the exchange succeeds, a reply with data arrives and it is an ACK.
            bool success = false;

            ByteMessage recv = new ByteMessage();

            if (SendCommandResponse(send, recv))
            {
                if (recv.DataBytes != null)
                {
                    if (recv.IsACK)
                    {
                        success = true;
                    }
                    else
                    {
                        Log.Error("Data bytes Response is Not an ACK: {0}", recv.ToString());
                    }
                }
                else
                {
                    Log.Error("No Response from Command -> ACK");
                }
            }

            return success;
        }


		static BasicFRSScanner()
		{
			// The flag starts false for every process.
			shouldStop = false;
		}

        public static volatile bool shouldStop;

		/// <summary>
		/// Set by Reset and by a reset in DoDisconnect. Once true, DoDisconnect does nothing;
		/// nothing in this class clears it.
		/// </summary>
		private bool ResetSent;
		/// <summary>
		/// Method makes it easy to issue a command and get the response without worrying
		/// about displaying reconnect screen.
		/// </summary>
        private bool SendCommandResponse(ByteMessage send, ByteMessage recv, int timeout = 0)
		{
			// Loops until the reply is accepted or a failure ends the exchange. The loop resends
			// after a wrong extended-mode reply or a SYN.
			bool retValue = true;
			// Serialises exchanges from background jobs and UI calls on this scanner. The same
			// thread may re-enter, because Monitor locks are reentrant.
			lock (this)
			{
				bool finish = false;
				do
				{
					// Zero means the default timeout. It is replaced on the first pass and kept on
					// retries.
					if(timeout == 0)
					{
						timeout = MasterMDI.SendRecieveTimeout;
					}

                    // After the user clicks disconnect-and-reset, every pass uses the longer
                    // restart timeout.
                    if (mmdi.disconnectAndResetClicked)
                    {
                        timeout = MasterMDI.RestartScannerTimeout;  // give scanner time to actually reset before it can send a response.
                    }

					if (_Port != null)
					{
						// recv is filled in place and is the caller's result.
						retValue = _Port.WriteRead(send, recv, timeout);
					}
					else
					{
						retValue = false;
						Log.Log("The port was null.  Was the scanner removed?");
					}

					if (retValue == true)
					{
							// An empty reply is a failure and ends the loop without resending.
							if (recv.DataBytes.Length == 0)
							{
								Log.Error("Invalid Data Length : {0}", send.ToString());
								retValue = false;
								finish = true;
							}
							else
							{
								// Replies of two or more bytes in extended mode must begin with
								// 0x82. Otherwise the mode is entered again and the command
								// resent. If re-entry fails, the mode flag is cleared so the next
								// pass accepts the reply as it is.
								if (recv.DataBytes.Length > 1)
								{

									if (TestPortCommands.InExtendedFormatMode)
									{
										if (recv.DataBytes[0] != 0x82)
										{
											Log.Error("Received a response from the scanner that is NOT an extended test port mode response. Response: " + recv.DataBytes[0] + "Entire response: "+recv);
											Log.Error("Trying to re enter extended test port mode.");
											// Bypasses the loop, so this re-entry gets only the
											// default timeout and no checks of its own.
											retValue = _Port.WriteRead(new EnterTestPortExtendedMode(), recv, MasterMDI.SendRecieveTimeout);
											if (retValue && recv.DataBytes.Length != 0)
											{
												if (recv.DataBytes[0] == 0x06 || recv.DataBytes[0] == 0x82)
												{
													Log.Error("Re-entered Extended test port mode, resending command.");
													// should be in extended mode at this point and the next loop through this method should be successful.
													// don't resend if the recieved value isn't either of these two.
												}
												else
												{
													Log.Error("Failed to read response from enter extended test port mode.");
													TestPortCommands.InExtendedFormatMode = false;
												}
											}
											else
											{
												Log.Error("Failed to read response from enter extended test port mode.");
												TestPortCommands.InExtendedFormatMode = false;
											}

											// Resends whether or not re-entry worked. When the
											// flag was cleared, the next pass finishes on any
											// multi-byte reply.
											finish = false;	// this would force a resend of the attempted packet.
                                            Log.Error("Resending packet.");	
										}
										else
										{
											finish = true;								// response is what we expected.  quit method.
										}
									}
									else
									{
										finish = true;									// not in extended mode we are ok to proceed
									}

								}
                                else if (recv.DataBytes[0] == 22)    // SYN Received
                                {

                                    // Reads the product through MasterMDI's current scanner, which
                                    // must be set.
                                    if(ScannerInformation.DoesNotHaveBootLoaderMode(MasterMDI.GetMasterMDI.Scanner.ConfigManager.Product))
                                    {
                                        MessageBox.Show("The scanner has indicated a restart happened.  ", "Received SYN response!", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
                                        Log.Log("Received SYN, SYN response received from the scanner.");
                                        finish = false;
                                        // report out SYN response message that the scanner reset.
                                    }
                                }
                                else
                                {
                                    // Any other single byte ends the loop as success; callers
                                    // check for ACK or BEL themselves.
                                    finish = true;
                                }
							}
					}
					else
					{
						// The failure is returned as it is during a firmware update; no dialog and
						// no teardown.
						if (PortHandler.ActiveFirmwareUpdate == true)
						{
							finish = true;
							// during an active firmware update a false value from WriteRead does not mean the scanner locked up,
							// it is still downloading firmware commands, so just return false as it did.
						}
						else
						{
							// Otherwise the scanner is treated as lost. One of three outcomes
							// follows: a reset dialog, a silent clear for a console reset, or a
							// first-time non-responsive dialog. The console and configuration
							// windows are then closed and the main window detached.
							CommandConsole cc = MasterMDI.GetMasterMDI.GetCommandConsole;

                            //Added to take out "Error Opened messages"
                            Scanalyzer.Application_Forms.ConfigManager configMan = MasterMDI.GetMasterMDI.GetConfigManager; 

                            if (MasterMDI.GetMasterMDI.disconnectAndResetClicked)
                            {
                                using (Form owner = new Form())
                                {
                                    owner.TopMost = true;
                                    MessageBox.Show(owner, "Scanner Has Reset.", "Scanner Reset Detected.", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
                                }
                            }
                            else if (cc != null && cc.wasResetCommandSent() == true)
                            {
                                // The console sent the reset, so silence is expected and the error
                                // state is cleared instead of warning.
                                SupportFunctions.ConfigManagerErrorState = false;
                            }
                            else if (nonResponseiveErrorMessageDeliveredCount < 1)
                            {
                                // Shown once per scanner object; later lockups skip the dialog but
                                // still close the windows.
                                using (Form owner = new Form())
                                {
                                    owner.TopMost = true;
                                    MessageBox.Show(owner, "Non response from the scanner indicates the scanner is no longer communicating! The connection will be deactivated and open windows closed as appropriate.", "Non-responsive scanner!", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
                                }
                                SupportFunctions.ConfigManagerErrorState = true; // a lockup occurred irrespective of if it was due to resets.  desire is to prevent user from saving unsaved config changes
                                nonResponseiveErrorMessageDeliveredCount++;
                                // Marks a firmware update as failed when the lockup happened after
                                // its button was clicked.
                                if (PortHandler.firmWareUpdateButtonClicked)
                                {
                                    PortHandler.firmwareUpdateSuccessStatus = false;
                                }
                            }

                            if (cc != null)
                            {
                                try
                                {
                                    // Exceptions from locking the buttons are swallowed so the
                                    // console window is still closed.
                                    cc.LockCommandConsoleButtons(true); 
                                }
                                catch { }
                                cc.CloseCommandConsoleWindow();
                            }

                            if (configMan != null)
                            {
                                configMan.activateDeactivatePushActiveToScannerButton = false;
                                // The push-to-scanner button is disabled before the manager window
                                // is closed.
                                configMan.Close();
                            }
							// Detaches this scanner from the main window. This object's ports are
							// not disposed here.
							MasterMDI.GetMasterMDI.Scanner = null;
                            MasterMDI.GetMasterMDI.CurrentScannerNotCommunicating = true; // if commands are clicked for this scanner and not others let the user know scanner has not been communicating.
                            MasterMDI.GetMasterMDI.unlockMasterMDIToolStrip();
                            MasterMDI.GetMasterMDI.GetQuickManagerHandle().UnLockTheQuickManagerButtonPanel();
                            MasterMDI.GetMasterMDI.getFeatureKeyHandle.closeFeatureKeyWindow();
							Log.Error("Return value from WriteRead Port is false: {0}, {1}. If there was a disconnect and/or reset of the scanner some scanners may not reply making this value false.  Disconnecting the scanner via the physical connection before doing a software disconnect may also cause this to occur and in this case is expected.", send, recv);
							// Ends the loop and returns false to the caller.
							finish = true;
						}
					}
				} while (finish == false);
			}
			// Cleared after every exchange, so the firmware-update exemption covers only the call
			// that was in flight when it was set.
			PortHandler.ActiveFirmwareUpdate = false;
			// Every exchange waits InterMessageDelay after the lock is released, spacing commands
			// from all threads.
			Thread.Sleep(MasterMDI.InterMessageDelay);
			return retValue;
		}

        public string GetStat(byte b)
        {
            // Returns the raw reply as a spaced byte string, or null when the exchange fails.
            string retValue = null;

            GetStatistics GetStatMsg = new GetStatistics(b);
            ByteMessage BM = new ByteMessage();
            if (SendCommandResponse(GetStatMsg, BM))
            {
                retValue = BM.ToSpacedString();
            }
            else
            {
                Log.Error("FAILED TO Read Stat: {0}", b);
            }
            return retValue;
        }

        public bool HasFeatureKeys()
        {
            bool retValue = false;

            // Looks only at the local settings store under Scanners\<scanner type>; the scanner is
            // not queried.
            using (DataSaver ds = new DataSaver("Scanners"))
            {
                // Needs the last scanner record to be set, or the ScannerType access throws.
                ScannerInformation scanInfo = ScannerIdentifier.LastScannerInformation;

                using (DataSaver scannerkey = ds.GetSub(scanInfo.ScannerType))
                {
                    // Key names are case-insensitive; Mono lists them in lower case.
                    if (scannerkey.GetSubs().Exists(s => s.Equals("FeatureKey", StringComparison.OrdinalIgnoreCase)))
                    {
                        retValue = true;
                    }
                }
            }

            return retValue;
        }

        public UInt16 GetFeatureKey()
        {
            // Zero is returned on failure, which cannot be told apart from a scanner reporting
            // feature set zero.
            UInt16 retValue = 0;

            ReadSoftwareFeatureSet GetFeatureKeyMsg = new ReadSoftwareFeatureSet();

            ByteMessage BM = new ByteMessage();
            if (SendCommandResponse(GetFeatureKeyMsg, BM))
            {
                ReadSoftwareFeatureSetResponse ResponseMsg = new ReadSoftwareFeatureSetResponse(BM);
                retValue = ResponseMsg.FeatureSet;
            }
            else
            {
                Log.Error("Failed to Get Feature Key.");
            }
            return retValue;
        }

        public void SetFeatureKey(UInt16 featureKey, UInt16 mask)
        {
            // Forwards to _SetFeatureKey unchanged.
            _SetFeatureKey(featureKey, mask);
        }

        public void _SetFeatureKey(UInt16 featureKey, UInt16 mask)
        {
                // Sends nothing once the main window has marked the current scanner as not
                // communicating.
                if (MasterMDI.GetMasterMDI.CurrentScannerNotCommunicating == false) // if current scanner has actually moved to diconnected state do not send this method any features.
                {
                    SetSoftwareFeatureSet SetFeatureKeyMsg = new SetSoftwareFeatureSet(featureKey);

                    ClearFeatureSet ClearFeatureKeyMsg = new ClearFeatureSet(mask);

                    ByteMessage BM = new ByteMessage();
                    // The mask is cleared first. The new key is set only if the clear exchange
                    // succeeded; neither reply is checked for ACK.
                    if (SendCommandResponse(ClearFeatureKeyMsg, BM))
                    {
                        Log.Event("Cleared Feature Key.");
                        if (SendCommandResponse(SetFeatureKeyMsg, BM))
                        {
                            Log.Event("Set Feature Key to: {0}", featureKey);
                        }
                        else
                        {
                            Log.Error("Failed to set feature Key to: {0}", featureKey);
                        }
                    }
                    else
                    {
                        Log.Error("Failed to Clear Feature Key.");
                    }
                }
        }

        public FirmwareDownloader GetFirmwareDownloader(bool BootloaderRecovery)
        {
            // Built from the scanner selection. BootloaderRecovery is passed through for a scanner
            // already stuck in its bootloader.
            return StaticFactory.BuildFirmwareDownloader(_ScannerDetails.ScannerSelect,
                                                BootloaderRecovery);
        }

        /// <summary>
        /// Sends a hex string typed by the user. Returns true only when the exchange succeeded;
        /// response then holds the spaced reply, or otherwise error text.
        /// </summary>
        public bool SendSecureMessage(string message, ref string response, int timeout = 0)
        {
            if (message.CompareTo("001A") == 0)  // this is special case for SYN.  Happens on scanner reconnect.
            {
                // Resets and disposes this scanner's ports, then reports success without any
                // exchange of its own.
                DoDisconnect(true);
                return true;
            }
            else
            {
                bool CommandIssued = false;

                byte[] hexmessage;

                // Text that is not valid hex is rejected before anything is sent.
                if (SupportFunctions.TryHexStringToByteArray(message, out hexmessage))
                {
                    TestPortCommands byte_messages = new TestPortCommands(hexmessage);
                    bool okayToSend = true;
                    // A secured message is refused only for users without secure status. Other
                    // users send it unchecked.
                    if ((SecurityHandler.userHasSecureStatus == false) && IsCmdAsecuredMessage(byte_messages))
                    {
                        response = "BasicFRSScanner: INVALID SECURITY LEVEL FOR COMMAND.";
                        okayToSend = false;
                    }
                    
                    if (okayToSend == true)
                    {
                        ByteMessage recv = new ByteMessage();
                        if (SendCommandResponse(byte_messages, recv, timeout))
                        {
                            // Yields an empty string if recv is null.
                            response = recv?.ToSpacedString() ?? "";
                            CommandIssued = true;
                        }
                        else
                        {
                            response = "BasicFRSScanner: Send / Receive Failed.";
                        }
                    }
                }
                else
                {
                    response = "BasicFRSScanner: Not A Valid Command Message";
                }

                return CommandIssued;
            }
        }

        #region Formatted string add-ons to validate user inputs.
        private string GetModel()
        {
            // Returns the trimmed model text. The failure text is returned when the exchange
            // fails, parsing throws or the model is blank.
            string retValue = "Failed To Get Model Numbers.";
            string addInfo = "";
            try
            {
                ByteMessage BM = new ByteMessage();
                if (SendCommandResponse(new ReadModel(), BM))
                {
                    Log.Log("Got Model Numbers");
                    ReadModelResponse RMResponse = new ReadModelResponse(BM);

                    addInfo = RMResponse.Model.Trim();
                }
                else
                {
                    Log.Error(retValue);
                }
            }
            catch (Exception except)
            {
                Log.Error(except.Message);
                Log.Error(retValue);
            }

            if (addInfo == "")
                return retValue;

            return addInfo;

        }

        private string GetSerial()
        {
            // Unlike GetModel, a blank serial comes back as an empty string rather than the
            // failure text.
            string retValue = "Failed To Get Serial Numbers.";
            try
            {
                ByteMessage BM = new ByteMessage();
                if (SendCommandResponse(new ReadSerial(), BM))
                {
                    Log.Log("Got Serial Number.");
                    ReadSerialResponse RMResponse = new ReadSerialResponse(BM);
                    return RMResponse.Serial.Trim();
                }
                else
                {
                    Log.Error(retValue);
                    return retValue;
                }
            }
            catch (Exception)
            {
                Log.Error(retValue);
                return retValue;
            }
        }

        /// <summary>
        /// Returns the configuration ID as a string, keeping the hex characters.
        /// 
        /// Reads config ID "0x0060" so that the app matches the behavior of the _read config, _change to sealed mode, _read config tags scanalyzer command
        /// that was used to give valuable and needed info to support and test engineers when a scanner is issue reporting.
        /// 
        /// <remarks>
        /// //02 02 > 10 F2 00 90 10 F0 4D 35 53 39 35 30 2D 2D 2D 53 57 00 F1 30 10 F3 10 E8 
        /// //0 1   > 3  4  5  6  7  8  9  10 11 12 13 14 15 16 17 18 19 20 21 22 23 24 25 26 
        /// </remarks>
        /// </summary>
        /// <returns></returns>
        private string GetConfiguration()
        {
            // Reads configuration tag 0x0060 and decodes its bytes as hex-encoded text. Trailing
            // zeros are stripped only in one pattern described below.
            string retValue = "Failed To Get Configuration ID.";
            try
            {
                ByteMessage BM = new ByteMessage();
                if (SendCommandResponse(new ReadConfig(0x0060), BM))
                {
                    Log.Log("Got Configuration ID");
                    ReadConfigResponse RCResponse = new ReadConfigResponse(BM);

                    // Bytes become a hex string, and that string is read back as ASCII text.
                    string gv = SupportFunctions.ByteArraytoHexString(RCResponse.TagItem_bytes);
                    StringBuilder ret2 = new StringBuilder();
                    ret2.Append(SupportFunctions.HEXAsciiToString(gv));

             
                    #region REMOVE_LEADING_ZERO_ON_CONFIG_ID
                    // Each character sets flags and counts; characters other than space, dash,
                    // letters and digits are ignored.
                    bool hasWhiteSpace = false;
                    bool hasDash = false;
                    bool hasValueCharacter = false;
                    bool isDigit = false;
                    bool hasZero = false;
                    int  leadingZeroCount = 0;
                    int  digitCount = 0;
      
                    if (ret2 != null)
                    {
                        string x = ret2.ToString();
                        for (int n = 0; n < x.Length; n++)
                        {
                            char nextchar = x[n];
                            if (nextchar == ' ')
                            {
                                hasWhiteSpace = true;
                            }
                            else if (nextchar == '-')
                            {
                                hasDash = true;
                            }
                            else if (((nextchar >= 'A') && (nextchar <= 'Z')) || ((nextchar >= 'a') && (nextchar <= 'z')))     // ascii A - Z
                            {
                                hasValueCharacter = true;
                            }
                            else if ((nextchar >= '0') && (nextchar <= '9'))      // ascii 0 - 9
                            {
                                isDigit = true;
                                // Every '0' adds to leadingZeroCount, wherever it sits. hasZero is
                                // set only for a '0' seen after a letter.
                                if (nextchar == '0')
                                {
                                    if (hasValueCharacter == true)
                                    {
                                        hasZero = true;
                                    }

                                    leadingZeroCount++;
                                }
                                digitCount++;

                            }
                        }
                        // Passes unless both a space and a dash are present, and needs a letter, a
                        // digit and a zero after a letter. For example, "ABC00" passes.
                        if (((hasWhiteSpace == false) || (hasDash == false)) && hasValueCharacter && isDigit && hasZero)
                        {
                            // the pattern for retrieving appears to be that second byte returned after 90 10 0 is a 4 bit leading zero.
                            if (leadingZeroCount == digitCount)
                            {
                                bool forChecking = true;
                                while (forChecking == true)
                                {
                                    if (ret2.ToString().EndsWith("0"))
                                    {
                                        ret2 = ret2.Remove(ret2.Length - 1, 1);         // strip trailing zero
                                    }
                                    else
                                    {
                                        forChecking = false;
                                    }
                                }
                            }
                            gv = ret2.ToString();
                        } 
                        else if (hasValueCharacter && isDigit && (hasWhiteSpace || hasDash))//found value characters and non values characters
                        {
                            // Text holding both a space and a dash, plus letters and digits, is
                            // returned as decoded.
                            gv = ret2.ToString();
                        }
                        else
                        {
                            // Any other shape is still returned, only with a log line.
                            Log.Log("It looks like there may be some kind of error in the configuration response.  Returning it anyway.");
                            gv = ret2.ToString();
                        }
                    }
                    else
                    {
                        Log.Log("The configuration response was null");
                        gv = ret2.ToString();
                    }
                    #endregion REMOVE_LEADING_ZERO_ON_CONFIG_ID

                    return gv;
                }
                else
                {
                    Log.Error(retValue);
                    return retValue;
                }
            }
            catch (Exception)
            {
                Log.Error(retValue);
                return retValue;
            }
        }

		private string GetBoardSerial()
		{
			// Same contract as GetSerial: trimmed board serial, or the failure text when the
			// exchange fails or parsing throws.
			string retValue = "Failed To Get Board Serial Numbers.";
			try
			{
				ByteMessage BM = new ByteMessage();
                if (SendCommandResponse(new ReadBoardSerial(), BM))
				{
					Log.Log("Got Board Serial Numbers.");
					ReadBoardSerialResponse RMResponse = new ReadBoardSerialResponse(BM);
                    return RMResponse.BoardSerial.Trim();
				}
				else
				{
					Log.Error(retValue);
					return retValue;
				}
			}
			catch (Exception)
			{
				Log.Error(retValue);
				return retValue;
			}
		} 
        #endregion Formatted string add-ons to validate user inputs.


        /// <summary>
        /// Builds a fixed-width table of event records. With raw false, module and code are
        /// translated through the scanner's event text file.
        /// </summary>
        public List<string> GetEventLog(bool raw)
        {
            List<string> ret = new List<string>();

            // One 0x400-byte reply buffer is reused for every record.
            ByteMessage resp = new ByteMessage(new byte[0x400]);

            byte record = 0;

            bool lastRecord = false;

            // Columns are left-aligned to widths 7, 35, 40 and 8, with the last two right-aligned;
            // for example "Type" becomes "Type" plus three spaces.
            string stringFormat = "{0,-7}{1,-35}{2,-40}{3,-8}:{4,-8}{5,10}{6,8}";

            INIClass EVIFile = _ScannerDetails.EVTFile;

            ret.Add("");
            ret.Add(string.Format(stringFormat, "Type", "Module", "Code", "Event", "ExEvent", "Hours", "Count"));
            do
            {
                // record is a byte, so after 255 it wraps to 0. The loop ends when the scanner
                // reports its last record or stops answering.
                GetEventLog entry = new GetEventLog(record++);
                // A failed exchange ends the table early and keeps the rows gathered so far.
                if (!SendCommandResponse(entry, resp))
                {
                    break;
                }
                GetEventLogResponse response = new GetEventLogResponse(resp);
                if (response.LastRecord)
                {
                    lastRecord = true;

                }
                else
                {
                    // A record whose fields fail to parse is skipped silently and the next record
                    // is requested.
                    try
                    {
                        string type = response.TypeOfCode;
                        string module = response.Module;
                        string modulecode = response.ModuleCode;
                        string eventdata = response.EventData;
                        string exEvent = response.AdditionalEventData;
                        string hours = response.Hours;
                        string count = response.EventCount;

                        if (raw == false)
                        {
                            // The module is first renamed through the "Modules" section, if
                            // listed.
                            if (EVIFile["Modules"].ContainsKey(module))
                            {
                                module = EVIFile["Modules"][module];
                            }

                            // The code lookup uses the section named by the translated module, so
                            // an untranslated module looks for a section named by its raw value.
                            if (EVIFile.ContainsKey(module) && EVIFile[module].ContainsKey(modulecode))
                            {
                                modulecode = EVIFile[module][modulecode];
                            }
                        }

                        ret.Add(string.Format(stringFormat, type, module,
                                      modulecode, eventdata, exEvent, hours, count));
                    }
                    catch (Exception)
                    {
                    }
                }

            } while (lastRecord == false);

            // The table is framed by a blank line at each end.
            ret.Add("");
            return ret;
        }

		/// <summary>
		/// All loading screen action should be in this class.
		/// </summary>
		private LoadingForm LoadingScreen
		{
			get
			{
				// Returns the shared loading form, so text set here appears in the one progress
				// window.
				return LoadingForm.GetLoadingForm;
			}
		}


		private bool CopyCurrentToUser()
		{
			// Asks the scanner to copy its current settings into the user set; true only on an
			// ACK.
			string t = "Copy Current To User";
	    	LoadingScreen.SetInformationText(t);
			if (SendCommandAck(new CopyCurrentToUser()))
			{
				Log.Log(t);
				return true;
			}
			else
			{
				Log.Error("Failed: {0}", t);
				return false;
			}

		}

		private bool CopyCurrentToFactory()
		{
			// Same as CopyCurrentToUser, but copies the current settings into the factory set.
			string t = "Copy Current To Factory";
	    	LoadingScreen.SetInformationText(t);
			if (SendCommandAck(new CopyCurrentToFactory()))
			{
				Log.Log(t);
				return true;
			}
			else
			{
				Log.Error("Failed: {0}", t);
				return false;
			}
		}

		public bool DownloadSyncCmdResponse(List<ByteMessage> cmds, List<ByteMessage> responses, bool enter_boot_loader_mode, bool ignore_errors)
		{
			// Null or unequal lists are rejected before anything is sent, because the i-th command
			// is checked against the i-th expected reply.
			if (cmds == null || responses == null)
			{
				Log.Error("SEND or EXPECT is NULL.");
				return false;
			}

			if (cmds.Count != responses.Count)
			{
				Log.Error("WRONG NUMBER OF PAIRED SEND _ RECEIVE ");
				return false;
			}

            int p = 0;
			int max = cmds.Count;
            // Publishes the planned total so PortHandler's counts can be compared against it in
            // the summary log.
            PortHandler.getSettotalS37RecordsToSend = max;      // set a static getter to check how many are actually sent.
			int count = max;

			bool retValue = true;

            // A named global semaphore starts at zero with a maximum of one per command and is
            // released once per command sent, so another waiter can follow progress.
            IntPtr semiHandle = System_Calls.CreateSemaphore(IntPtr.Zero, 0, count, @"Global\SyncRecordsCount");
            bool done = false;
			do
			{
                // Normal exit once every command has been sent.
                if (p >= count)
                {
                    done = true;
                    break;
                }
				ByteMessage send = cmds[p];
				ByteMessage expect = responses[p];

				if(_Port != null)
				{
                    bool currentWriteRead = false; // added for statistics in logging file at end of download method.
                    // p and count are passed so the handler knows the position of this command in
                    // the download.
                    currentWriteRead =  _Port.FirmWareUpdateWriteReadSynchronous(send, expect, p, count);

					if (currentWriteRead == false)
					{
						// With ignore_errors, a failed step is skipped and retValue keeps its
						// earlier value, which starts true.
						if (ignore_errors == false)
						{
							Log.Error("ERROR OCCURRED IN WRITE READ SYNC. ABORTING");
							retValue = false;
                            done = true;
							break;
						}
					}
					else
					{
						retValue = currentWriteRead;
					}
				}
				else
				{
                    // Closes the semaphore here because this return skips the cleanup below.
                    done = true;
					Log.Error("Unexpected: _Port is NULL.");
                    System_Calls.CloseHandle(semiHandle);
					return false;
				}
				
				
                System_Calls.ReleaseSemaphore(semiHandle, 1, IntPtr.Zero);
				p++;
			} while (!done);

            // define statistics to then log information.
            if (done == true)
            {
                // The success status is set only when all commands were sent and the last recorded
                // result was true.
                if (retValue == true && p == max)
                {
                    PortHandler.firmwareUpdateSuccessStatus = true; // set static success so the state of the firmware update is known when sequencer or 
                    // whoever may care enters this method.
                }
                Log.Log(string.Format(" *****  FirmWare update results: Total commands to send: {0} Total commands sent: {1} ", count, PortHandler.getSetTotalReceivedResponsesCount) 
                     + string.Format("Number of ACK's: {0} Number of BEL's: {1} Number of NAK's: {2} Number of CAN's {3} *****",
                        PortHandler.getSetAckCount, PortHandler.getSetBelCount, PortHandler.getSetNakCount, PortHandler.getSetCanCount));
            }




            System_Calls.CloseHandle(semiHandle);

            Log.Log("Finished downloading SyncCmdResponse");
			Thread.Sleep(MasterMDI.InterMessageDelay);

            // Products with bootloader mode are reset and reconnected after the download.
            if (!ScannerInformation.DoesNotHaveBootLoaderMode(_ScannerDetails.ScannerConfiguration.Product))
            {
                ResetAndReconnect(enter_boot_loader_mode);
            }

			return retValue;
		}

        public InterfaceParameters EnterBootloaderMode(bool BootloaderRecovery)
        {
            // Outside recovery, the enter command must be ACKed. Then the mode is recorded, the
            // extended format dropped, and the scanner given time to restart.
            if (BootloaderRecovery == false)
            {
                if (SendCommandAck(new EnterBoatLoaderMode()) == false)
                {
                    Log.Error("FAILED TO ENTER BOOTLOADER MODE...");
                    return null;
                }
                BootloadMode = true;

                TestPortCommands.InExtendedFormatMode = false;
                Thread.Sleep(MasterMDI.EnterBootloaderDelay);  // DITB-821
            }
            
            //----
            ByteMessage ignored = new ByteMessage(); 
            // The scanner is told the new rate first, at the old rate, and its reply is ignored;
            // only then does the local port switch to 115200.
            SendCommandResponse( new SetBootBaudRate(115200), ignored);
            _RS232Port.PassBaud = 115200;
            _Port.ActivateSpecialPortFunctions();
            // Waits for the link to settle at the new baud rate.
            System.Threading.Thread.Sleep(MasterMDI.LockTimeout);


            ByteMessage recv = new ByteMessage();
            // This first read's result is discarded; only the second read decides success.
            SendCommandResponse(new ReadInterfaceParameters(), recv);
            //----
            if (!SendCommandResponse(new ReadInterfaceParameters(), recv))
            {
                Log.Error("Unable to Read Bootloader Interface Parameter.");
                return null;
            }

            // The raw bootloader reply is parsed into the parameters that EraseBlocks needs.
            return new InterfaceParameters(new BootCMDResponses(new MglMessage(recv)));
        }

        public void EraseBlocks(InterfaceParameters IfParams)
        {
            // Erases only blocks whose type byte is 0x50. It calls _Port.WriteRead directly, so
            // there is no lock, retry or teardown. Failures are logged and the loop goes on.
            for (byte block = 0; block < IfParams.NumberOfBlocksInDevice; block++)
            {
                if (IfParams.BlockType[block] == 0x50)
                {
                    ByteMessage BM = new ByteMessage();
                    if (_Port.WriteRead(new EraseBlock(block), BM, MasterMDI.SendRecieveTimeout))
                    {
                        //Eating the ACK for now
                    }
                    else
                    {
                        Log.Error("FAILED TO ERASE BLOCK: {0}", block);
                    }
                    Thread.Sleep(MasterMDI.InterMessageDelay);
                }
            }
        }


        private void InternalGetAllConfig()
        {
            // Reads the active configuration, then every other block interface, merges them into a
            // baseline, writes back what the switching changed, and reads the ULE script. Any null
            // read returns early and leaves the fields partly set.
            InterfaceDescriptor currInterface = GetCurrentInterface();
            ConfigurationContainer cc = GetDefaultConfig();
            if (currInterface == null || cc == null)
            {
                return;
            }
            cc.CurrentInterface = currInterface.InterfaceID;

            // Progress total is the full tag count plus twice the tag count. For example, 100 full
            // and 40 tags give 180 steps.
            LoadingScreen.SetTotalItemCount(cc.FullTagCount + (cc.TagCount * 2));

            LoadingScreen.SetInformationText("Saving Current Configuration...");
            Thread.Sleep(200);
            ActiveConfigValue = ReadConfig();

            try
            {
                // A null read makes this property write throw; the catch logs and ends the job.
                ActiveConfigValue.User = true;
            }
            catch
            {
                Log.Log("The ActiveConfigValue for user returned null. ");
                return;
            }

                ConfigurationContainer baselineConfig = null;


                // Products without bootloader mode build a user baseline, and the others a factory
                // baseline; only that one is stored below.
                if (ScannerInformation.DoesNotHaveBootLoaderMode(_ScannerDetails.ScannerConfiguration.Product))
                {
                    baselineConfig = ConfigManager.GetBlankConfiguration("User Defaults: " + ConfigManager.Product);
                    baselineConfig.User = true;
                }
                else
                {
                    baselineConfig = ConfigManager.GetBlankConfiguration("Factory Defaults: " + ConfigManager.Product);
                    baselineConfig.Factory = true;
                }

                // The current interface is skipped in this loop because it is read last, after
                // switching back.
                ushort NVM_Interface = ConfigManager.TranslateInterface(ActiveConfigValue.CurrentInterface);

                foreach (ushort interfaceOnScanner in ConfigManager.BlockInterfaces())
                {
                    if (interfaceOnScanner == NVM_Interface)
                    {
                        continue;
                    }

                    LoadingScreen.SetInformationText("Reading Configuration...");
                    // A failed switch is not checked here, so ReadConfig then reads whatever
                    // interface the scanner stayed on.
                    SetCurrentInterface(interfaceOnScanner);
                    cc = ReadConfig();
                    if (cc == null)
                    {
                        return;
                    }
                    // Later reads overwrite earlier values for the same tag, so the current
                    // interface, merged last, wins.
                    baselineConfig.MergeOverwriteConfig(cc);

                }

                LoadingScreen.SetInformationText("Restoring Current Configuration...");
                SetCurrentInterface(currInterface.InterfaceID);

                ConfigurationContainer reset = ReadConfig();
                if (reset == null)
                {
                    return;
                }
                baselineConfig.MergeOverwriteConfig(reset);



                // Switching interfaces can change the current interface's values. The differences
                // between the first read and this one are written back to restore them.
                ConfigurationContainer resetRest = ActiveConfigValue.GetDifferencesFrom(reset);
                resetRest.ConfigurationName = "Restoring Current";
                if (ScannerInformation.DoesNotHaveBootLoaderMode(_ScannerDetails.ScannerConfiguration.Product))
                {
                    UserConfigValue = baselineConfig;
                }
                else
                {
                    FactoryConfigValue = baselineConfig;
                }
                // WriteConfig checks that the scanner is on resetRest's interface before writing.
                WriteConfig(resetRest);

                LoadingScreen.SetInformationText("Reading ULE Script...");
                // Fills ULEScript, which GetFullConfig clones into every container it returns.
                ReadULEScript();
        }

        /// <summary>
        /// The following scanner models:  800i, 8300, 9800i, 9300i are on legacy platforms (non-Dragonfly).
        /// </summary>
        private void ReadULEScript()
        {
            // The product code picks where the script lives. Unlisted products leave ULEScript
            // unchanged, which is null after GetFullConfig has cleared it.
            string productCode = _ScannerDetails.ScannerConfiguration.Product;



            switch (productCode)
            {
                #region Legacy Mode
                case "8300":
                case "8400":
                case "8500":
                    // ULE Script exists here but needs to be read by requesting READ_MEMORY command. 
                    ReadULEFromMemory(0x400C0000);
                    break;
                case "800i":
                case "9800i":
                case "9400i":
                case "9300i":
                    ReadULEFrom7FF8();
                    break;
                #endregion Legacy Mode
                case "1400i2D":
                case "1100i":
                case "3200VSi":
                case "3300HSi":
                case "2X00":
                    // no ULE Script to read.
                    break;
                default:
                    // ignore it.
                    break;
            }

        }

        private void ReadULEFromMemory(uint start_Address)
        {

            // Reads in 0x20-byte chunks until a chunk is entirely 0xFF, a reply has no data, or an
            // exchange fails.
            byte size_to_read = 0x20;
            List<byte> setValuesRead = new List<byte>();

            bool read_finished = false;

            while (read_finished != true)
            {


                ReadMemory RMem = new ReadMemory(start_Address, size_to_read);

                // The address advances before sending, so each pass reads the next chunk.
                start_Address += size_to_read;


                MglMessage BM = new MglMessage();


                if (SendCommandResponse(RMem, BM))
                {

                    ReadMemoryResponse RMR = new ReadMemoryResponse(BM);

                    if (RMR.DataBytes != null)
                    {
                        setValuesRead.AddRange(RMR.MemoryBytes);

                        int count = 0;
                        // Counts only the leading 0xFF bytes; the first other byte stops the
                        // count.
                        foreach (byte currentByte in RMR.MemoryBytes)
                        {
                            if (currentByte != 0xFF)
                            {
                                //  the quick escape clause for this loop is if we get a block of bytes with no legimate F0 F1 F2 F3 FF then its likely the end of the program.
                                break;
                            }
                            count++;
                        }

                        // An all-0xFF chunk ends the read. For example, a chunk of 20 data bytes
                        // and 12 0xFF continues, while the following 32 0xFF stops it.
                        if (count == RMR.MemoryBytes.Length)
                        {
                            read_finished = true;

                        }
                    }
                    else
                    {
                        read_finished = true;          // the method found no Mem Bytes to begin with most likely due to a timeout in realtime.
                    }
                }
                else
                {
                    read_finished = true;          // this is to enforce finish. the method found no Mem Bytes to begin with most likely due to a timeout in realtime.
                }

            }
            if (setValuesRead.Count > 0)
            {
                // Trailing 0xFF bytes are trimmed. In the example above, 64 bytes read lose 44 and
                // leave 20, provided the 20th is not 0xFF.
                while (setValuesRead.Count > 0 && setValuesRead[setValuesRead.Count - 1] == 0xFF)
                {
                    setValuesRead.RemoveAt(setValuesRead.Count - 1);
                }
                // Parse exceptions are not caught here and travel back to the caller.
                ULEScript = ConfigurationULE.ParseData(setValuesRead.ToArray());
            }
        }

        private void ReadULEFrom7FF8()
        {
            // Reads the script from configuration tag 0x7FF8. Parse errors are logged and leave
            // ULEScript as it was.
            ReadConfig rc = new ReadConfig(0x7FF8);
            MglMessage bm = new MglMessage();

            if (SendCommandResponse(rc, bm))
            {

                ReadConfigResponse rcr = new ReadConfigResponse(bm);
                if (rcr.DataBytes != null)
                {
                    try
                    {

                        ULEScript = ConfigurationULE.ParseData(rcr.TagItem_bytes);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Caught Exception in ReadULEFrom7FF8: {0}", ex.Message);
                    }

                }
                return;
            }

        }

        /// <summary>
        /// Writes ActiveConfigValue to every other block interface first and to the original
        /// interface last, so the scanner ends up on its original interface. The reset then forces
        /// the valid tags to be read again. A scanner that stops answering ends the writes.
        /// </summary>
        private void SetAllConfig()
        {

            // The progress total covers one pass of tags; writes on several interfaces each keep
            // advancing it.
            int total = ActiveConfigValue.FullTagCount;

            LoadingScreen.SetInformationText("Writing Configuration...");
            LoadingScreen.SetTotalItemCount(total);

            ushort origInterface = ActiveConfigValue.CurrentInterface;
            // Block interfaces are compared in translated form, so the original interface is
            // skipped in the loop and written last.
            ushort tranNVM_Interface = ConfigManager.TranslateInterface(origInterface);

            // IsConnected is checked for each interface, so a Dispose or IsConnected=false
            // elsewhere stops further writes.
            foreach (ushort currConfiguredOnScanner in ActiveConfigValue.ConfigMaster.BlockInterfaces())
            {
                if (currConfiguredOnScanner != tranNVM_Interface && IsConnected)
                {
                    SetCurrentInterface(currConfiguredOnScanner);
                    // The container's interface is changed so WriteConfig's interface check
                    // passes; it is restored after the loop.
                    ActiveConfigValue.CurrentInterface = currConfiguredOnScanner;
                    WriteConfig(ActiveConfigValue);
                }
            }

            ActiveConfigValue.CurrentInterface = origInterface;
            if (!IsConnected)
            {
                return;
            }
            SetCurrentInterface(ActiveConfigValue.CurrentInterface);
            WriteConfig(ActiveConfigValue);

            // need scanner to reset now to force Valid Tags to be read..
            if (IsConnected)
            {
                ResetAndReconnect(false);
            }
        }

		public void ResetScanner(bool BootLoaderMode)
		{
			// Resets without reconnecting; BootLoaderMode selects ResetSystem.
			Reset(BootLoaderMode);
		}
        
        private void Reset(bool BootLoaderMode)
		{
            ByteMessage cmd = null;

            if (BootLoaderMode)
            {
                // ResetSystem in bootloader mode, ResetScanner otherwise. The lines and port below
                // are reset whether or not the command was ACKed.
                cmd = new ResetSystem();
            }
            else
            {
                cmd = new ResetScanner();
            }

            if (SendCommandAck(cmd))
            {
                Log.Log("Reset Scanner.");
            }
            else
            {
                Log.Error("Error resetting scanner.");
            }
            // Drops both lines and returns the local port to 19200, the rate used outside the
            // bootloader.
            _RS232Port.RTS = false;
            _RS232Port.DTR = false;
            _RS232Port.PassBaud = 19200;
            _Port.ActivateSpecialPortFunctions();
            TestPortCommands.InExtendedFormatMode = false;
			Thread.Sleep(MasterMDI.InterMessageDelay);
			// Once set, DoDisconnect sends nothing and disposes nothing.
			ResetSent = true;
		}

		private void ResetAndReconnect(bool BootLoaderMode)
		{
			// Resets, raises the lines, waits, and then polls ReadInterface until the scanner
			// answers.
			LoadingScreen.SetInformationText("Reset and Reconnect...");

			// Extended mode is remembered before Reset clears it, so it can be entered again
			// afterwards.
			bool ResetStatus = TestPortCommands.InExtendedFormatMode;
			Reset(BootLoaderMode);

			// Raised again after Reset lowered them, so the scanner can talk once it restarts.
			_RS232Port.RTS = true;
			_RS232Port.DTR = true;

			Thread.Sleep(MasterMDI.RestartScannerTimeout);

			ByteMessage BM = new ByteMessage();

			bool finished = false;
			bool CStatus = true;
			// The post-decrement test allows 11 attempts: loopC is 10 through 0 when checked. Each
			// failed attempt passes through SendCommandResponse's lost-scanner handling.
			int loopC = 10;
			do
			{
				try
				{
					if (SendCommandResponse(new ReadInterface(), BM))
					{
						if (ResetStatus)
						{
							// Extended mode gets two tries, with a delay between them; failing
							// both leaves the flag false.
							if (SendCommandAck(new EnterTestPortExtendedMode()))
							{
								TestPortCommands.InExtendedFormatMode = true;
							}
							else
							{
                                Thread.Sleep(MasterMDI.InterMessageDelay);
                                if (SendCommandAck(new EnterTestPortExtendedMode()))
                                {
                                    TestPortCommands.InExtendedFormatMode = true;
                                }
                                else
                                {
                                    Log.Error("Error upon entry of Enter Test Port mode...");
                                    TestPortCommands.InExtendedFormatMode = false;

                                }
							}
						}
						CStatus = false;
						finished = true;
					}
				}
				catch (Exception)
				{
				}

				// Ends the polling after the attempt made when loopC reaches 0.
				if (loopC-- == 0)
				{
					finished = true;
				}

			} while (finished == false);

			// scanner lost
			if (CStatus == true)
			{
                // No answer after every attempt detaches the scanner from the main window.
                Log.Error("LOST CONNECTION TO SCANNER.");
				MasterMDI.GetMasterMDI.Scanner = null;
            }
		}



        public void DoDisconnect(bool reset)
		{
			// Runs at most once per object, because a reset marks ResetSent and Dispose drops the
			// ports.
			if (ResetSent == false)
			{
				ByteMessage recv = new ByteMessage();
				if (reset)
				{
                    Log.Log("DoDisconnect: ResetScanner");
                
					// Replies are ignored; the disconnect goes ahead whether or not the command
					// was answered.
					if (BootloadMode)
					{
                        SendCommandResponse(new ResetSystem(), recv);
					}

					else
					{
						SendCommandResponse(new ResetScanner(), recv);
					}

					ResetSent = true;
				}
				else
				{
                    Log.Log("DoDisconnect: Exit Test Port Mode");
					// Without reset, the scanner is only taken out of extended test-port mode
					// before the ports are released.
					SendCommandResponse(new ExitTestPortExtendedMode(), recv);
				}

				try
				{
					// Lowering both lines before disposing leaves the scanner without the
					// handshake signals.
					_RS232Port.RTS = false;
					_RS232Port.DTR = false;
                    TestPortCommands.InExtendedFormatMode = false;
                    // Disposes this scanner's ports. Exceptions here are swallowed, so a disconnect
                    // always completes.
                    Dispose();
                    BootloadMode = false;
                    
				}
				catch { }
			}
		}

        public List<string> GetEnhancedStatsLog()
        {
            List<string> statsContainer = new List<string>();
            ByteMessage resp = new ByteMessage();

            if (SendCommandResponse(new GetEnhancedStatsLog(), resp))
            {
                // A first request without an index returns the description and count. Indexed
                // requests from 0 then run until Continue is false or an exchange fails.
                ushort eventCount = 0;

                GetEnhancedStatsLogResponse statResp = new GetEnhancedStatsLogResponse(resp);

                bool finished = !statResp.Continue;

                if (!finished)
                {
                    UInt32 statsCount = statResp.CountOfEvents;
                    statsContainer.Add(statResp.EventDescriptionMessage);
                }

                while (!finished)
                {

                    // The index starts at 0 and rises by one per request; a failure adds a message
                    // line and stops.
                    if (SendCommandResponse(new GetEnhancedStatsLog(eventCount++), resp))
                    {
                        statResp = new GetEnhancedStatsLogResponse(resp);
                        finished = !statResp.Continue;
                        if (!finished)
                        {

                            statsContainer.Add(statResp.EventMessage);
                        }
                    }
                    else
                    {
                        statsContainer.Add("Failed to retrieve further statistics.");
                        finished = true;
                    }
                }
            }
            else
            {
                // A failed first request still returns a list, holding only this message.
                statsContainer.Add("Failed to retrieve enhanced statistics.");
            }

            return statsContainer;
        }

        public List<string> GetEnhancedEventLog()
        {
            List<string> eventLog = new List<string>();
            ByteMessage response = new ByteMessage();

            bool lastEventReceived = false;
            // Requests records from 0 upward until Continue is false or an exchange fails. The
            // byte index wraps to 0 after 255.
            byte recordIndex = 0;

            while (!lastEventReceived)
            {
                if (SendCommandResponse(new GetEnhancedEventLog(recordIndex++), response))
                {
                    GetEnhancedEventLogResponse evRespMsg = new GetEnhancedEventLogResponse(response);
                    lastEventReceived = !evRespMsg.Continue;
                    if (!lastEventReceived)
                    {
                        eventLog.Add(evRespMsg.EventMessage);
                    }
                }
                else
                {
                    // A failed exchange ends the log silently and returns the records gathered so
                    // far.
                    lastEventReceived = true;
                }
            }

            return eventLog;
        }

        #endregion Config Interface calls  
    }
}
