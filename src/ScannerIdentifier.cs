using System;
using System.Windows.Forms;

namespace Scanalyzer
{
    /// <summary>
    /// A static class used by the application to connect and determin which scanner we're connecting to.
    /// </summary>
    public static class ScannerIdentifier
    {
        /// <summary>
        /// Figure out which scanner we are connected to, and return it in the ScannerAbstraction
        /// </summary>
        /// <param name="ph">A connected Port Handler with a port that we can send messages on.</param>
        /// <param name="sa">An empty ScannerAbstraction, or rather a null ScannerAbstraction</param>
        /// <param name="WaitTime">The Amount of time we should wait before giving up.</param>
        /// <param name="bootloader">Should we turn on bootloader mode?</param>
        /// <returns>True if a scanner was identified.  False if ph or rsport is null,
        /// the scanner already exists, or no scanner answered in time.</returns>
        public static bool IdentifyScanner(PortHandler ph, ref ScannerAbstraction sa, RS232Port rsport, int WaitTime, bool bootloader)
        {
            // The checks fail without making a scanner, so the caller's reference stays null.
            if (ph == null)
            {
                Log.Error("Identify Scanner called with NULL Port Handler.");
                return false;
            }
            if (sa != null)
            {
                Log.Error("Identify Scanner Called with ScannerAbstraction NOT NULL.");
                return false;
            }
            if (rsport == null)
            {
                Log.Error("Identify Scanner Called with RS232Port equal to NULL.");
                return false;
            }

            bool found = false;
            DateTime start = DateTime.Now;
            // WaitTime is in milliseconds; identification is retried until a scanner is found or
            // the time runs out, and there is no pause between tries.
            TimeSpan length = new TimeSpan(0, 0, 0, 0, WaitTime);
            while (!found && DateTime.Now.Subtract(start) < length)
            {
                found = IdentifyFRSScanner(ph, ref sa, rsport, bootloader);
            }
            // In bootloader mode LoadScanner is not called, so a scanner made there has no
            // configuration loaded.
            if (sa != null && !bootloader) sa.LoadScanner();
            return found;
        }
        private static Logger Log = new Logger("ScannerIdentifier");

        private static bool CreateEmptyScanner(ref ScannerAbstraction scanner)
        {
            scanner = new BasicFRSScanner(null,GetScannerFiles(null),null, false);
            return true;
        }

        public static ScannerInformation LastScannerInformation;
        private static ScannerInformation TestReadVersionResponse(ByteMessage message)
        {
            if (message == null || message.DataBytes == null || message.DataBytes.Length < 3)
            {
                return null;
            }
            TestPortCommandsNameSpace.ReadVersionResponse rvr = new TestPortCommandsNameSpace.ReadVersionResponse(message);
            ScannerInformation ret = null;
            if (rvr.IsDataMessage)
            {
                ret = ScannerInformationFactory.GetScannerInformation(rvr);

                LastScannerInformation = ret;
            }
            return ret;

        }

        private static bool IdentifyFRSScanner(PortHandler ph, ref ScannerAbstraction scanner, RS232Port rsport, bool bootloader)
        {
            bool ret = false;
            ByteMessage response = new ByteMessage();

            // Short format is reset at the start of every try so a failed earlier try does not
            // leave extended mode set.
            TestPortCommandsNameSpace.TestPortCommands.InExtendedFormatMode = false;
            if (!bootloader)
            {
                //Read the Scanner Version...
                TestPortCommandsNameSpace.ReadVersion rv = new TestPortCommandsNameSpace.ReadVersion();
                ScannerInformation si = null;


                if (ph.WriteRead(rv, response, MasterMDI.ConnectResponseTimeout))
                {
                    si = TestReadVersionResponse(response);
                    if (si != null)
                    {
                        if (si.EnterExtendedTestPortMode)
                        {
                            // Extended mode is set before the enter-extended command is sent, so
                            // that command itself goes out in extended format.
                            TestPortCommandsNameSpace.TestPortCommands.InExtendedFormatMode = true;
                            if (ph.WriteRead(new TestPortCommandsNameSpace.EnterTestPortExtendedMode(), response, MasterMDI.ConnectResponseTimeout))
                            {
                                if (!response.IsACK)
                                {
                                    si = null;
                                    Log.Error("Scanner Identified as Extended test port mode but response was: " + response.ToSpacedString());
                                }
                            }
                            else
                            {
                                si = null;
                                Log.Error("Failed to receive response to Extend Test Port Mode Command");
                            }
                        }
                        else
                        {
                            TestPortCommandsNameSpace.TestPortCommands.InExtendedFormatMode = false;
                            if (ph.WriteRead(new TestPortCommandsNameSpace.EnterTestPortShortFormatMode(), response, MasterMDI.ConnectResponseTimeout))
                            {
                                if (response.IsACK)
                                {
                                    Log.Log("Recived ACK to enter service port command.");
                                    //AT THIS POINT WE DONT NEED TO KNOW IF THE SCANNER TO INITIALIZE SERVICE PORT MODE
                                    //INDEED NOT ALL CURRENT SERVICE MODE SCANNERS WORK THAT WAY...
                                }
                                else
                                {
                                    // Some older scanners do not ACK this command, so a reply
                                    // other than ACK still counts as identified.
                                    Log.Error("Scanner Identified as Short Format test port mode but response was: " + response.ToSpacedString() + " This may not be an error if the scanner type is older.  Not all scanners ACK this command.");
                                }
                            }
                            else
                            {
                                si = null;
                                Log.Error("Failed to receive response to Extend Test Port Mode Command");
                            }
                        }
                    }
                }
                
                if (si != null)
                {
                    scanner = new BasicFRSScanner(ph, GetScannerFiles(si),rsport, false);
                    // This sets the scanner to have the correct commands and MCFs
                    ret = true;
                }
            }
            else
            {
                BootCommandsNameSpace.ReadInterfaceParameters ri = new BootCommandsNameSpace.ReadInterfaceParameters();
                if (ph.WriteRead(ri, response, MasterMDI.SendRecieveTimeout)
                    && response.DataBytes[0] == 2)
                {
                    try
                    {
                        //Does the response contain the interface parameters?
                        new BootCommandsNameSpace.InterfaceParameters(
                            new BootCommandsNameSpace.BootCMDResponses(new MglMessage(response)));
                        scanner = new BasicFRSScanner(ph, GetScannerFiles(null), rsport, true);
                        TestPortCommandsNameSpace.TestPortCommands.InExtendedFormatMode = false;
                        ret = true;
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return ret;
        }

        private static ScannerFiles GetScannerFiles(ScannerInformation si)
        {
            SelectScannerConfig ssc = new SelectScannerConfig();

            CEZFileManager cfm = MasterMDI.GetMasterMDI.FileManager;
            
            if ( si != null )
            {
                ssc.Type_String = si.ScannerType;
                ssc.Version_String = si.MCFVersion;
            }
            else
            {
                // With no version information the user picks the scanner type in a dialog, and
                // that blocks until the dialog closes.
                ssc.ShowDialog(MasterMDI.GetMasterMDI);
                //Showing a FileDialog stops execution so dont bother checking.  Always returns true.
            }

            return cfm.BuildScannerFiles(ssc, si);
        }

    }
}
