using System;
namespace Scanalyzer.Base_Generics
{
    public static class System_Calls
    {
        public static IntPtr CreateSemaphore(IntPtr attributes, int initialCount, int maximumCount, string name) { return IntPtr.Zero; }
        public static bool ReleaseSemaphore(IntPtr handle, int releaseCount, IntPtr previousCount) { return false; }
        public static bool CloseHandle(IntPtr handle) { return false; }
    }
}
