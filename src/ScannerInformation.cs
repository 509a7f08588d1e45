/*
 * Translates the numeric scanner type code reported by a device into a display string and a
 * configuration-family name, and records what is known about one attached scanner. TYPE_NAME_MAP
 * takes a code to a display string, TYPE_MCF_NAME_MAP takes that string to a family name, and
 * SCANNER_TYPES lists the display strings in the order the selection dialog shows them. Static
 * predicates sort a display string for boot loader, scale and label handling. Each subclass fixes
 * the type string, family name, extended-mode choice and EAS type for one code and passes them to
 * the test-port constructor. That constructor also fills the versions from the version response
 * and sets process-wide flags for the active scanner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
using System.Collections.ObjectModel;

namespace Scanalyzer {
	//This class is inhereted for the different functions of the class
	public class ScannerInformation {

		//Types of Scanner types as reported from the MGL_ScannerType function.
		//This appears to be a 2 byte number in the low order word.
		//Common fields
		public const ushort Unknown = 255; // Unknown

		//Specific scanners - Types Unique Names
		public const ushort TOWNSHEND_1400i2D = 35; // 1400i2D
		/// <summary>
		/// Codes are not contiguous (51, 59 and 61 are absent), so a code with no constant here has
		/// no entry in TYPE_NAME_MAP and falls to the factory's default case.
		/// </summary>
		public const ushort TOWNSHEND_1100i = 36; //1200i//1100i
		public const ushort HUYGENS_8300 = 42;
		public const ushort HUYGENS_8300_SCALE = 43;
		public const ushort RIGGS_8500XT_CP = 44;
		public const ushort RIGGS_8500XT_CP_SCALE = 45;
		public const ushort HUYGENS_8400 = 46;
		public const ushort HUYGENS_8400_SCALE = 47;
		public const ushort RIGGS_8500XT_SM = 48;
		public const ushort RIGGS_8500XT_SM_SCALE = 49;
		public const ushort HALLEY_2200_2300 = 50;
		public const ushort TIGER_3200VSi = 52;
		public const ushort LION_3300HSi = 53;
		public const ushort HALEN_800i = 54;
		public const ushort MOSAIC_9800i = 55;
		public const ushort MOSAIC_LITE_9800i = 56;
		public const ushort TESSERA_9300i = 57;
		public const ushort TESSERA_9400i = 58;
		public const ushort CIRRUS_3450VSI = 60;
		public const ushort NIMBUS_3550HSI = 62;
		public const ushort BOTERO_1500i = 63;
		/// <summary>
		/// Same value as Unknown, so TYPE_NAME_MAP holds a single entry for 255, and the factory
		/// matches 255 through this name.
		/// </summary>
		public const ushort UNKNOWN_XXXX = 255;
		/// <summary>
		/// Display strings: one string can serve several codes, and these are the values the
		/// selection list shows and the keys of TYPE_MCF_NAME_MAP.
		/// </summary>
		public const string SUnknown = "Unknown";
		public const string S1400i2D = "1400i2D";
		public const string S1100i = "1100i";
		public const string S8300 = "8300";
		public const string S8500 = "8500";
		public const string S8400 = "8400";
		public const string S2X00 = "2X00";
		public const string S3200VSi = "3200VSi";
		public const string S3300HSi = "3300HSi";
		public const string S800i = "800i";
		public const string S9800i = "9800i";
		public const string S9800il = "9800i lite";
		public const string S9300i = "9300i";
		public const string S9400i = "9400i";
		public const string S3450VSI = "3450VSI";
		public const string S3550HSI = "3550HSI";
		public const string S1500i = "1500i";

		//Some new constants for MGL used to check for makes of scanners based on the MGl_Scanner type
		public const string MGL_Unknown = "Unknown";
		/// <summary>
		/// Configuration-family names returned by getMCFNameFromType; the test-port constructor
		/// compares its mcfName against several of them to set the active-scanner flags.
		/// </summary>
		public const string MGL_1X00i = "Mgl1X00i";
		public const string MGL_FXD_LASER = "MglFxdLaser";
		public const string MGL_3X00Xi = "Mgl3X00Xi";
		public const string MGL_800i = "Mgl800i";
		public const string MGL_9800i = "Mgl9800i";
		public const string MGL_9800iL = "Mgl9800iL";
		public const string MGL_Tessera = "Tessera";
		public const string MGL_CirrusNimbus = "CirrusNimbus";
		public const string MGL_Botero = "Botero";

		/// <summary>
		/// Not one-to-one: codes 44, 45, 48 and 49 all yield S8500, and both 42 and 43 yield S8300.
		/// A search by value for a string can therefore land on any code that shares it, and the
		/// factory's default case relies on such a search after a manual choice.
		/// </summary>
		public static readonly Dictionary<ushort, string> TYPE_NAME_MAP = new Dictionary<ushort, string>() {
			//Crazyness due to MGL_ScannerTypes
			{TOWNSHEND_1400i2D,S1400i2D}, //A string to know how to select 1400i
			{Unknown,SUnknown},
			{TOWNSHEND_1100i,S1100i},
			{HUYGENS_8300,S8300},
			{HUYGENS_8300_SCALE,S8300},
			{RIGGS_8500XT_CP,S8500},
			{RIGGS_8500XT_CP_SCALE,S8500},
			{RIGGS_8500XT_SM,S8500},
			{RIGGS_8500XT_SM_SCALE,S8500},
			{HUYGENS_8400,S8400},
			{HUYGENS_8400_SCALE,S8400},
			{HALLEY_2200_2300, S2X00},
			{TIGER_3200VSi, S3200VSi},
			{LION_3300HSi, S3300HSi},
			{HALEN_800i, S800i},
			{MOSAIC_9800i, S9800i},
			{MOSAIC_LITE_9800i,S9800il},
			{TESSERA_9300i, S9300i},
			{TESSERA_9400i, S9400i},
			{CIRRUS_3450VSI, S3450VSI},
			{NIMBUS_3550HSI, S3550HSI},
			{BOTERO_1500i,S1500i}
		};



		/// <summary>
		/// Read-only, so callers cannot change the shared list. Every entry is both a value of
		/// TYPE_NAME_MAP and a key of TYPE_MCF_NAME_MAP, so a string chosen from it resolves
		/// through both maps.
		/// </summary>
		public static readonly IList<string> SCANNER_TYPES = new ReadOnlyCollection<string>(new List<String>()
				{S1400i2D,S1100i,S8300,S8400,S8500,S2X00,S3200VSi,S3300HSi,S800i,S9800i,S9800il,S9300i,S9400i,S3450VSI,S3550HSI, S1500i,SUnknown});

		public static readonly Dictionary<string, string> TYPE_MCF_NAME_MAP = new Dictionary<string, string>(){
			{SUnknown,MGL_Unknown},
			{S1400i2D,MGL_1X00i},//1400i2D,1400i,1200i
			{S1100i,MGL_1X00i},//1100i
			{S2X00,MGL_FXD_LASER},
			{S8300,MGL_FXD_LASER},
			{S8400,MGL_FXD_LASER},
			{S8500,MGL_FXD_LASER},
			{S3200VSi,MGL_3X00Xi},
			{S3300HSi,MGL_3X00Xi},
			{S800i,MGL_800i},
			{S9800i,MGL_9800i},
			{S9800il,MGL_9800i},
			{S9300i,MGL_Tessera},
			{S9400i,MGL_Tessera},
			{S3450VSI,MGL_CirrusNimbus},
			{S3550HSI,MGL_CirrusNimbus},
			{S1500i,MGL_Botero}
		};
		/// <summary>
		/// Assigned only in constructors: the default constructor leaves both version strings null,
		/// while the boot loader constructor sets MCFVersion to an empty string.
		/// </summary>
		public readonly string MCFVersion;
		public readonly string AppCodeVersion;
		public readonly string MCFName;
		public readonly string ScannerType;
		public readonly string Description;
		/// <summary>
		/// True only when the caller asked for extended mode and the forced-short-form override in
		/// the test-port constructor did not apply.
		/// </summary>
		public readonly bool EnterExtendedTestPortMode;
		public readonly EASType EAS;
		/// <summary>
		/// Holds the message of the last failed code lookup in getTypeNameFromTypeCode; it is
		/// static, so all instances share it.
		/// </summary>
		private static string _status = "OK";
		public enum EASType {
			NA,
			Checkpoint,
			Sensormatic,
			Any
		}
		/// <summary>
		/// Set from the version response in the test-port constructor: any ScaleInterfaceSelected
		/// value other than 255 gives true.
		/// </summary>
		public readonly bool HasScale;

		/// <summary>
		/// Uses string.CompareTo, so product must not be null. Seven display strings plus SUnknown
		/// return true. StaticFactory.BuildFirmwareDownloader fills s37_updater on true and
		/// bootloader_updater on false.
		/// </summary>
		public static bool DoesNotHaveBootLoaderMode(string product) {
			return (product.CompareTo(S9800i) == 0 || product.CompareTo(S9800il) == 0 || product.CompareTo(S9300i) == 0 || product.CompareTo(S9400i) == 0 || product.CompareTo(S1500i) == 0 || product.CompareTo(S3450VSI) == 0 || product.CompareTo(S3550HSI) == 0 || product.CompareTo(SUnknown) == 0);
		}

		/**
		 * return an MCF file name given a scanner type string
		 * */
		public static string getMCFNameFromType(string scannerType) {
			// Dictionary indexer: a string not in the map throws KeyNotFoundException and null
			// throws ArgumentNullException, unlike the code lookup below, which returns null.
			return TYPE_MCF_NAME_MAP[scannerType];
		}
		/**
		 * return the Type string from the TypeCode from the Function MGL_ScannerType?
		 * */
		public static string getTypeNameFromTypeCode(ushort scannerType) {
			// A code absent from TYPE_NAME_MAP, such as 51, throws inside the indexer. The message
			// is kept in _status and null is returned, which the boot loader constructor then
			// stores as ScannerType.
			try {
				return TYPE_NAME_MAP[scannerType];
			} catch(Exception exp) {
				_status = exp.Message;
			}
			return null;
		}

		/// <summary>
		/// Uses ==, so a null argument returns false; the selection dialog uses this to decide
		/// whether its scale checkbox is checked and enabled.
		/// </summary>
		public static bool CanHaveScale(string scannerType) {
			return (scannerType == ScannerInformation.S8300 || scannerType == ScannerInformation.S8400 || scannerType ==
								ScannerInformation.S8500 || scannerType == ScannerInformation.S9800i || scannerType ==
								ScannerInformation.S9300i || scannerType == ScannerInformation.S9400i);
		}

		/**
		* This function determines whether a scanner uses an Imager with the
		* Datamatrix symbology.
		*/
		public static bool UsesDatamatrixBarcodeLabels(string scannerType) {
			// False for S1400i2D, S1100i, S8300, S8400, S8500, S2X00, SUnknown and any string not
			// listed.
			return (scannerType == S3200VSi || scannerType == S3300HSi || scannerType == S800i || scannerType == S9800i || scannerType == S9800il || scannerType == S9300i || scannerType == S9400i || scannerType == S3450VSI || scannerType == S3550HSI || scannerType == S1500i);
		}
		/// <summary>
		/// Placeholder values only: MCFVersion, AppCodeVersion and Description stay null, and EAS
		/// keeps its default NA, the first enum member.
		/// </summary>
		public ScannerInformation() {
			this.ScannerType = "Generic Scanner";
			this.MCFName = "Generic MCF Name";
			this.EnterExtendedTestPortMode = false;
			this.HasScale = false;
		}


		/// <summary>
		/// Both flags are static, so they describe the scanner most recently set up by the
		/// test-port constructor, not a particular instance; they start false, and that constructor
		/// sets them to true.
		/// </summary>
		public static bool IsActiveScannerTesseraOr9800 { get { return isActiveScannerTesseraOr9800; } }
		public static bool IsActiveScannerBotero_1500i { get { return isActiveScannerBotero_1550i; } }
		private static bool isActiveScannerTesseraOr9800 = false;
		private static bool isActiveScannerBotero_1550i = false;
		/// <summary>
		/// Used by every subclass. Takes the versions from the version response, trimming the
		/// application code, then decides extended mode. With secure user status, a request for
		/// extended mode and a configuration that forces short-form communications, the result is
		/// false; if any one of the three does not hold, the requested value is kept.
		/// </summary>
		public ScannerInformation(string scannerType, string mcfName, TestPortCommandsNameSpace.ReadVersionResponse rvr, bool enterExtendedTestPort, EASType eas, bool hasScale) {
			this.ScannerType = scannerType;
			this.MCFName = mcfName;
			this.MCFVersion = rvr.R99VersionForMCF;
			this.AppCodeVersion = rvr.ApplicationCode.Trim();
			// A new configuration object is built on each call to ask
			// ForcedShortFormCommunications.
			ScanalyzerConfiguration s_config = new ScanalyzerConfiguration();
			if(SecurityHandler.userHasSecureStatus && enterExtendedTestPort && s_config.ForcedShortFormCommunications()) { this.EnterExtendedTestPortMode = false; } else { this.EnterExtendedTestPortMode = enterExtendedTestPort; }
			this.EAS = eas;
			this.HasScale = !(rvr.ScaleInterfaceSelected == 255);
			// The flag is raised by family name rather than type string, so S9300i and S9400i
			// (both MGL_Tessera) and both 9800i variants set the same flag.
			if(mcfName == MGL_Tessera || mcfName == MGL_9800i || mcfName == MGL_9800iL) { isActiveScannerTesseraOr9800 = true; }
			// The Botero family also switches the main window to its tag access mapping, the same
			// switch StaticFactory.CreateEmptyScanner makes when S1500i is chosen by hand.
			if(mcfName == MGL_Botero) { 
				MasterMDI.GetMasterMDI.UseBoteroTagAccessMapping = true;
				isActiveScannerBotero_1550i = true; 
			}
		}


		/**
		 * A boot loader constructor
		 * */
		public ScannerInformation(BootCommandsNameSpace.InterfaceParameters ip) {
			// Runs without a version response; DeviceIdentifier goes through
			// getTypeNameFromTypeCode, so an unmapped identifier leaves ScannerType null rather
			// than throwing.
			this.ScannerType = getTypeNameFromTypeCode(ip.DeviceIdentifier);
			this.MCFName = "";
			this.MCFVersion = "";
			this.AppCodeVersion = ip.FirmwareIdentifier;
			this.EnterExtendedTestPortMode = false;
			this.EAS = ScannerInformation.EASType.NA;
			this.HasScale = false;
		}
	}

	/// <summary>
	/// Fallback for code 255: keeps the version response's own extended-mode support and declares
	/// no EAS.
	/// </summary>
	public class ScannerInformationUnknown : ScannerInformation {
		public ScannerInformationUnknown(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(SUnknown, MGL_Unknown, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	/// <summary>
	/// Fixed to no extended mode whatever the scanner reports; the 1100i, 8300, 8400, 8500 and 2X00
	/// subclasses do the same.
	/// </summary>
	public class ScannerInformation1400i2D : ScannerInformation {
		public ScannerInformation1400i2D(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S1400i2D, MGL_1X00i, rvr, false, EASType.NA, false) {
		}
	}

	public class ScannerInformation1100i : ScannerInformation {
		public ScannerInformation1100i(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S1100i, MGL_1X00i, rvr, false, EASType.NA, false) {
		}
	}

	public class ScannerInformation8300 : ScannerInformation {
		public ScannerInformation8300(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8300, MGL_FXD_LASER, rvr, false, EASType.NA, false) {
		}
	}

	public class ScannerInformation8300Scale : ScannerInformation {
		public ScannerInformation8300Scale(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8300, MGL_FXD_LASER, rvr, false, EASType.NA, true) {
		}
	}

	public class ScannerInformation8400 : ScannerInformation {
		public ScannerInformation8400(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8400, MGL_FXD_LASER, rvr, false, EASType.NA, false) {
		}
	}

	public class ScannerInformation8400Scale : ScannerInformation {
		public ScannerInformation8400Scale(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8400, MGL_FXD_LASER, rvr, false, EASType.NA, true) {
		}
	}

	/// <summary>
	/// Codes 44 and 45 carry Checkpoint EAS and 48 and 49 Sensormatic. All four share S8500 and
	/// MGL_FXD_LASER, so only the subclass keeps the EAS variant.
	/// </summary>
	public class ScannerInformation8500CP : ScannerInformation {
		public ScannerInformation8500CP(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8500, MGL_FXD_LASER, rvr, false, EASType.Checkpoint, false) {
		}
	}

	public class ScannerInformation8500CPScale : ScannerInformation {
		public ScannerInformation8500CPScale(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8500, MGL_FXD_LASER, rvr, false, EASType.Checkpoint, true) {
		}
	}

	public class ScannerInformation8500SM : ScannerInformation {
		public ScannerInformation8500SM(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8500, MGL_FXD_LASER, rvr, false, EASType.Sensormatic, false) {
		}
	}

	public class ScannerInformation8500SMScale : ScannerInformation {
		public ScannerInformation8500SMScale(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S8500, MGL_FXD_LASER, rvr, false, EASType.Sensormatic, true) {
		}
	}

	public class ScannerInformation2X00 : ScannerInformation {
		public ScannerInformation2X00(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S2X00, MGL_FXD_LASER, rvr, false, EASType.NA, false) {
		}
	}

	/// <summary>
	/// From here on, the subclasses take extended-mode support from the version response itself.
	/// </summary>
	public class ScannerInformation3200VSi : ScannerInformation {
		public ScannerInformation3200VSi(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S3200VSi, MGL_3X00Xi, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	public class ScannerInformation3300HSi : ScannerInformation {
		public ScannerInformation3300HSi(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S3300HSi, MGL_3X00Xi, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	public class ScannerInformation800i : ScannerInformation {
		public ScannerInformation800i(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S800i, MGL_800i, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	/// <summary>
	/// The 9800i, 9800i lite and both Tessera subclasses are the only ones that declare
	/// EASType.Any.
	/// </summary>
	public class ScannerInformation9800i : ScannerInformation {
		public ScannerInformation9800i(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S9800i, MGL_9800i, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.Any, true) {
		}
	}

	public class ScannerInformation9800iLite : ScannerInformation {
		public ScannerInformation9800iLite(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S9800il, MGL_9800iL, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.Any, true) {
		}
	}

	public class ScannerInformation9300i : ScannerInformation {
		public ScannerInformation9300i(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S9300i, MGL_Tessera, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.Any, true) {
		}
	}

	public class ScannerInformation9400i : ScannerInformation {
		public ScannerInformation9400i(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S9400i, MGL_Tessera, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.Any, true) {
		}
	}

	public class ScannerInformation3450VSI : ScannerInformation {
		public ScannerInformation3450VSI(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S3450VSI, MGL_CirrusNimbus, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	public class ScannerInformation3550HSI : ScannerInformation {
		public ScannerInformation3550HSI(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S3550HSI, MGL_CirrusNimbus, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}

	/// <summary>
	/// Display string S1500i with family MGL_Botero; building it sets both the Botero flag and the
	/// main window's tag access mapping.
	/// </summary>
	public class ScannerInformationBotero : ScannerInformation {
		public ScannerInformationBotero(TestPortCommandsNameSpace.ReadVersionResponse rvr)
			: base(S1500i, MGL_Botero, rvr, rvr.DoesScannerSupportExtendedMode(), EASType.NA, false) {
		}
	}
}
