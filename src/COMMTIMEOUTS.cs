/*
 * Mirrors the Win32 COMMTIMEOUTS structure, so field order must match the native layout.
 */
namespace Scanalyzer {

    /// <summary>
    /// The multiplier fields are per byte, and the interval and constant fields are totals, all in
    /// milliseconds.
    /// </summary>
    public struct COMMTIMEOUTS {
        public uint ReadIntervalTimeout;

        public uint ReadTotalTimeoutMultiplier;

        public uint ReadTotalTimeoutConstant;

        public uint WriteTotalTimeoutMultiplier;

        public uint WriteTotalTimeoutConstant;
    }
}
