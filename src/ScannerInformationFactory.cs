/*
 * Chooses and builds the ScannerInformation subclass that matches the type code in a version
 * response. The code is cut to its low byte and switched on, and each known code builds its own
 * subclass. Code 35 also needs either an earlier 1400i2D result or the user's confirmation. For a
 * code with no case, a user with secure status picks a type in SelectScannerConfig, the response's
 * code is rewritten and the method runs again. Any path that builds nothing returns null, which
 * callers must handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
namespace Scanalyzer {
	public static class ScannerInformationFactory {
		public static ScannerInformation GetScannerInformation(TestPortCommandsNameSpace.ReadVersionResponse rvr) {
			// With no earlier result, code 35 asks the user.
			return GetScannerInformation(rvr, null);
		}

		public static ScannerInformation GetScannerInformation(TestPortCommandsNameSpace.ReadVersionResponse rvr, ScannerInformation old) {
			ScannerInformation ret = null;
			// Only the low 8 bits count: a reported 0x0139 (313) becomes 0x39 (57) and builds a
			// 9300i object.
			switch((ushort)(byte)rvr.ScannerType) {
				case ScannerInformation.TOWNSHEND_1400i2D:
					// When identifying again, code 35 is accepted only if the earlier result was a
					// 1400i2D; anything else yields null without a prompt.
					if(old != null) {
						if(old.GetType() == typeof(ScannerInformation1400i2D)) {
							ret = new ScannerInformation1400i2D(rvr);
						}
					} else {
						// Answering No leaves ret null.
						if(MessageBox.Show("Is the Scanner a 1400i?",
							"Scanner Identification", MessageBoxButtons.YesNo) == DialogResult.Yes) {
							ret = new ScannerInformation1400i2D(rvr);
						}
					}
					break;
				case ScannerInformation.TOWNSHEND_1100i:
					ret = new ScannerInformation1100i(rvr);
					break;
				case ScannerInformation.HUYGENS_8300:
					ret = new ScannerInformation8300(rvr);
					break;
				case ScannerInformation.HUYGENS_8300_SCALE:
					ret = new ScannerInformation8300Scale(rvr);
					break;
				case ScannerInformation.HUYGENS_8400:
					ret = new ScannerInformation8400(rvr);
					break;
				case ScannerInformation.HUYGENS_8400_SCALE:
					ret = new ScannerInformation8400Scale(rvr);
					break;
				case ScannerInformation.RIGGS_8500XT_CP:
					ret = new ScannerInformation8500CP(rvr);
					break;
				case ScannerInformation.RIGGS_8500XT_CP_SCALE:
					ret = new ScannerInformation8500CPScale(rvr);
					break;
				case ScannerInformation.RIGGS_8500XT_SM:
					ret = new ScannerInformation8500SM(rvr);
					break;
				case ScannerInformation.RIGGS_8500XT_SM_SCALE:
					ret = new ScannerInformation8500SMScale(rvr);
					break;
				case ScannerInformation.HALLEY_2200_2300:
					ret = new ScannerInformation2X00(rvr);
					break;
				case ScannerInformation.TIGER_3200VSi:
					ret = new ScannerInformation3200VSi(rvr);
					break;
				case ScannerInformation.LION_3300HSi:
					ret = new ScannerInformation3300HSi(rvr);
					break;
				case ScannerInformation.HALEN_800i:
					ret = new ScannerInformation800i(rvr);
					break;
				case ScannerInformation.MOSAIC_9800i:
					ret = new ScannerInformation9800i(rvr);
					break;
				case ScannerInformation.MOSAIC_LITE_9800i:
					ret = new ScannerInformation9800iLite(rvr);
					break;
				case ScannerInformation.TESSERA_9300i:
					ret = new ScannerInformation9300i(rvr);
					break;
				case ScannerInformation.TESSERA_9400i:
					ret = new ScannerInformation9400i(rvr);
					break;
				case ScannerInformation.CIRRUS_3450VSI:
					ret = new ScannerInformation3450VSI(rvr);
					break;
				case ScannerInformation.NIMBUS_3550HSI:
					ret = new ScannerInformation3550HSI(rvr);
					break;
				case ScannerInformation.BOTERO_1500i:
					ret = new ScannerInformationBotero(rvr);
					break;
				case ScannerInformation.UNKNOWN_XXXX:
					ret = new ScannerInformationUnknown(rvr); 
					break;
				default:
					// Without secure status, a code with no case returns null and shows no
					// message.
					if(SecurityHandler.userHasSecureStatus) {
						SelectScannerConfig ssc = new SelectScannerConfig();
						//update our scannerType from the dropdown
						ssc.ShowDialog();
						// Takes the first map entry whose display string matches the choice; for a
						// shared string such as S8500, any of codes 44, 45, 48 or 49 may be found.
						// Every map key has its own case above, so the recursive call ends without
						// reaching this branch again.
						foreach(KeyValuePair<ushort, string> kvp in ScannerInformation.TYPE_NAME_MAP) {
							//Find the key in the TYPE_NAME_MAP and set the rvr's ScannerType to ushort key, and try again to create a GetScannerInformation
							//Pretty recursive...
							if(kvp.Value.CompareTo(ssc.Type_String) == 0) {
								rvr.ScannerType = kvp.Key;
								return GetScannerInformation(rvr, old);
							}
						}
						MessageBox.Show("Not a known scanner type: " + rvr.ScannerType, "Scanner Type Unknown", MessageBoxButtons.OK,
							MessageBoxIcon.None, MessageBoxDefaultButton.Button1, (MessageBoxOptions)DefinedValues.MB_TOPMOST);
					}
					break;
			}
			return ret;
		}
	}
}
