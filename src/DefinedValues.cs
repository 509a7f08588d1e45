/*
 * Holds Win32 constants, here the MessageBox flag that keeps a box topmost.
 */
using System;

namespace Scanalyzer {

    public static class DefinedValues {
        public const UInt32 MB_TOPMOST = 0x40000;
    }
}
