/*
 * Two version levels, ULEVersion1 and ULEVersion2, numbered 0 and 1.
 */
using Microsoft.Win32;
using System.Windows.Forms;


namespace Scanalyzer {
    public enum ULEVersion {
        ULEVersion1, ULEVersion2
    };
}
