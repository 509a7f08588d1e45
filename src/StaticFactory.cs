using System;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
using Scanalyzer.Application_Forms;
using System.Threading;

namespace Scanalyzer {
	public static class StaticFactory {
		private static bool connectComsCableMessageGiven = false;

		public static ScannerAbstraction CreateEmptyScanner() {
			SelectScannerConfig ssc = new SelectScannerConfig();
			ssc.ShowDialog();
			// The config-only path does not query a scanner, so the Botero tag mapping is switched
			// on from the picked type name.
			if(ssc.Type_String == ScannerInformation.S1500i) {
				MasterMDI.GetMasterMDI.UseBoteroTagAccessMapping = true;
			}
			ConfigOnlyScanner singular = new ConfigOnlyScanner(MasterMDI.GetMasterMDI.FileManager.BuildScannerFiles(ssc, null));
			singular.LoadScanner();
			return singular;
		}
		public static ScannerAbstraction CreateBasicFRSScanner(int timeout, bool bootloader) {
			return PrivateCreateBasicFRSScanner(timeout, bootloader);
		}

		/// <summary>
		/// This code creates a "Generic" scanner based on
		/// the scanner actually being attached to the serial port.
		/// </summary>
		private static ScannerAbstraction PrivateCreateBasicFRSScanner(int timeout, bool bootloader) {
			ScannerAbstraction sa = null;
			RS232Port rs = null;
			// rs is filled in only after the port checks pass; a null rs takes the error branch
			// below.
			PortHandler soph = CreateRS232PortHandler(ref rs, bootloader);
			
			if(soph == null) {
				sa = null;
			}
			if(rs != null) {
				// In boot-loader mode DTR was held low for 100 ms in CreateRS232PortHandler. By
				// the notes there, low resets the device and raising it now holds it in the boot
				// loader.
				rs.DTR = true;
				rs.RTS = true;

				rs.DoSpecialOperations();
				// Gives the scanner time to settle after the line changes before identification
				// starts.
				Thread.Sleep(100);
				if(!ScannerIdentifier.IdentifyScanner(soph, ref sa, rs, timeout, bootloader)) {
					MessageBox.Show("Sorry, Scanner type is not recognized.  Can not connect!",
						"Unable To Communicate With The Scanner.", MessageBoxButtons.OK,
						MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
					// On failure both the handler and the port are released and null is returned,
					// so the port can be opened again.
					soph.Dispose(); //re-release the com port in this case.
					soph = null;
					rs.Dispose();
					rs = null;
					sa = null;
				}
			} else {
				// Skipped when CreateRS232PortHandler has already told the user nothing was found
				// on the chosen port.
				if(!connectComsCableMessageGiven) {
					MessageBox.Show("It seems another tool is connected or the scanner is not in service port mode or is no longer connected to the host computer.  Try again after correcting the problem!",
						"Scanner Communications Error!", MessageBoxButtons.OK,
						 MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
				}
				if(sa != null)
					sa = null;
				if(soph != null) {
					soph.Dispose();
				}
				soph = null;
				rs = null;
				CommandConsole cc = Scanalyzer.MasterMDI.GetMasterMDI.GetCommandConsole;
				if(cc != null && cc.getCCWindow_State) { cc.Close(); }
			}
			return sa;
		}

		public static PortHandler CreateRS232PortHandler(ref RS232Port nulled, bool bootloader) {
			ComPortDialog cwdialog = new ComPortDialog();
			RS232Port rs = null;

			// Cleared on every attempt, so the message in PrivateCreateBasicFRSScanner is
			// suppressed only for the failure that set it.
			if(connectComsCableMessageGiven) { connectComsCableMessageGiven = false; }

			if(!ComPortDialog.ValidComPorts.Contains(cwdialog.ComNumber)) {//the scanner was not where they said it was.
				MessageBox.Show("Nothing found on " + cwdialog.ComNumber + ". Try Connecting The Communications Cable, or disconnecting another tool that may be connected, or activate the Service Port.", "Could Not Find The Specified Com Port On The System: " + cwdialog.ComNumber,
					MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1,
					(MessageBoxOptions)DefinedValues.MB_TOPMOST);
				MasterMDI.GetMasterMDI.GetSetToggleStatusofConnectDisconnectButton = false;
				connectComsCableMessageGiven = true; //we here want to avoid another message to the user.
				return null;
			}

			rs = cwdialog.ComPort;

			if(rs == null)
				return null; //if we don't connect to a port we created in the dialog we're not going to connect anywhere.

			nulled = rs;
			//DTR NEGATIVE RESETS THE DEVICE
			//DTR POSITIVE HOLDS THE DEVICE IN "BOOTLOADER" MODE
			//RTS POSITIVE TRIGGERS A "MODE CHANGE/becomes positive when cutwire is connected or with certain driver issues?"
			if(bootloader) {
				rs.RTS = true; 
				rs.DTR = false;
			} else {
				// In normal mode a failure to set the lines is ignored; in boot-loader mode it
				// propagates to the caller.
				try {
					rs.RTS = true;
					rs.DTR = true;
				} catch {
				}
			}
			Thread.Sleep(100);
			return new PortHandler(rs);
		}

		public static ScannerAbstraction CreateScanner(int timeout, bool bootloader) {
			return CreateBasicFRSScanner(timeout, bootloader);
		}


		public static FirmwareDownloader BuildFirmwareDownloader(SelectScannerConfig ssc, bool BootloaderRecovery) {
			FirmwareDownloader fd = new FirmwareDownloader();
			// Models without boot-loader mode, Unknown included, get the S37 updater; all others
			// get the boot-loader updater.
			if(ScannerInformation.DoesNotHaveBootLoaderMode(ssc.Type_String)) {
				fd.s37_updater = new UpdateAttachedScanner(BootloaderRecovery);
			} else {
				fd.bootloader_updater = new BootloaderUpdate(BootloaderRecovery);
			}
			if(fd.s37_updater == null && fd.bootloader_updater == null) {
				return null;
			} else {
				return fd;
			}
		}
	}
}
