/*
 * Choices for the starting value of a CRC register. Zeros is 0.
 */
using System.Windows.Forms;
using System.Resources;
using Scanalyzer;


namespace Scanalyzer.DialogBoxes {
    public enum InitialCrcValue { Zeros, NonZero1 = 0xffff, NonZero2 = 0x1D0F }
}
