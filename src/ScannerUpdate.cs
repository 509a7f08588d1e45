/*
 * Decides whether a configuration file built for one scanner product may be used on another, by
 * looking both product names up in a fixed family table, and pulls one delimited field out of a
 * software information string. The ScannerInformation subclasses hand their base class a fixed
 * product name and family that match entries of that table. They also pass an EAS type, a boolean,
 * and the extended-mode support reported by the version response they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scanalyzer.TestPortCommandsNameSpace;

namespace Scanalyzer
{
    public class ScannerUpdate
    {
        public static bool IsValidCrossCompatibleConfigFile(string product, string configProduct)
        {
            if (product == null || configProduct == null)
            {
                return false;
            }

            // Both names must be keys of CrossPlatformConfigFamilies and map to the same family:
            // 9400i with 9400i-CD gives true, since both are Tessera, and 9800i with 9400i gives
            // false. An unlisted name gives false even when paired with itself. Lookups use the
            // dictionary's default case-sensitive comparison.
            string fileProductFamily = CrossPlatformConfigFamilies.ContainsKey(product) ? CrossPlatformConfigFamilies[product] : null;
            string configFileProductFamily = CrossPlatformConfigFamilies.ContainsKey(configProduct) ? CrossPlatformConfigFamilies[configProduct] : null;
            return (fileProductFamily != null && fileProductFamily == configFileProductFamily);
        }

        /**
         * Given an input that contains more than one item, get the information for the specified item at the 
         * given location within the source
         * 
         * @param   strSource the string to parse information out of
         * @param   strStart the string denoting the location in the source string to grab information from
         * @param   splitOn the character that divides the portions of the source string
         * @param   locInSplitArray the position within the split array of descriptors
         */
        public static string GetSWInfoString(string strSource, string strStart, char splitOn, int locInSplitArray)
        {
            if (strSource.Contains(strStart))
            {
                string cleanString = strSource.Replace("\"", "");
                int indexOfStart = cleanString.IndexOf(strStart);
                int indexOfSpace = cleanString.IndexOf(" ", indexOfStart);
                // IndexOf returns -1 when no space follows the start text, so a field at the very
                // end of the string yields null.
                if (indexOfSpace < indexOfStart)
                {
                    return null;
                }

                try
                {
                    // The first split element still begins with strStart. Example: source A
                    // "SW=abc:12" B, start SW=, split on ':' and index 1 takes SW=abc:12 up to the
                    // space, splits it into SW=abc and 12, and returns 12. An index past the last
                    // element throws, and the catch returns null.
                    string portionOfInterest = cleanString.Substring(indexOfStart, indexOfSpace - indexOfStart).Split(splitOn)[locInSplitArray];
                    // An empty element, such as the one between two adjacent split characters,
                    // also yields null.
                    if (0 == portionOfInterest?.Length)
                    {
                        return null;
                    }
                    return portionOfInterest;
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Keys are exact product names and values name a config family; products sharing a family
        /// accept each other's configuration files.
        /// </summary>
        public static readonly Dictionary<string, string> CrossPlatformConfigFamilies = new Dictionary<string, string>()
        {
            { "3410VSI", "Cumulus" },
            { "3510HSI", "Cumulus" },
            { "3450VSI", "CirrusNimbus" },
            { "3550HSI", "CirrusNimbus" },
            { "9300i", "Tessera" },
            { "9400i", "Tessera" },
            { "9400i-CD", "Tessera" },
            { "9800i", "Mgl9800i" },
            { "9800i lite", "Mgl9800i" },
            { "9800i-CD", "Mgl9800i" }
        };
    }

    public class ScannerInformationCumulus3410VSI : ScannerInformation
    {
        /// <summary>
        /// 3410VSI and 3510HSI pass EASType.NA and false, while the -CD models below pass
        /// EASType.Any and true. Each name and family pair matches an entry of
        /// CrossPlatformConfigFamilies.
        /// </summary>
        public ScannerInformationCumulus3410VSI(ReadVersionResponse readVersionResponse) 
            : base("3410VSI", "Cumulus", readVersionResponse, readVersionResponse.DoesScannerSupportExtendedMode(), ScannerInformation.EASType.NA, false)
        {

        }
    }

    public class ScannerInformationCumulus3510HSI : ScannerInformation
    {
        public ScannerInformationCumulus3510HSI(ReadVersionResponse readVersionResponse)
            : base("3510HSI", "Cumulus", readVersionResponse, readVersionResponse.DoesScannerSupportExtendedMode(), ScannerInformation.EASType.NA, false)
        {

        }
    }

    public class ScannerInformation9400iCD : ScannerInformation
    {
        public ScannerInformation9400iCD(ReadVersionResponse readVersionResponse)
            : base("9400i-CD", "Tessera", readVersionResponse, readVersionResponse.DoesScannerSupportExtendedMode(), ScannerInformation.EASType.Any, true)
        {

        }
    }

    public class ScannerInformation9800iCD : ScannerInformation
    {
        public ScannerInformation9800iCD(ReadVersionResponse readVersionResponse)
            : base("9800i-CD", "Mgl9800i", readVersionResponse, readVersionResponse.DoesScannerSupportExtendedMode(), ScannerInformation.EASType.Any, true)
        {

        }
    }

}
