using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// The semaphore calls of the Windows API that the firmware download makes, done with
    /// System.Threading.Semaphore so that they work on any system the program runs on. A handle
    /// stands for its semaphore until CloseHandle; a call that fails returns IntPtr.Zero or false,
    /// as the Windows calls do.
    /// </summary>
    public static class System_Calls
    {
        private static readonly Dictionary<IntPtr, Semaphore> Semaphores = new Dictionary<IntPtr, Semaphore>();

        public static IntPtr CreateSemaphore(IntPtr attributes, int initialCount, int maximumCount, string name)
        {
            Semaphore semaphore;
            try
            {
                semaphore = new Semaphore(initialCount, maximumCount, name);
            }
            catch (ArgumentException)
            {
                // e.g. a maximum count below 1
                return IntPtr.Zero;
            }
            IntPtr handle = semaphore.SafeWaitHandle.DangerousGetHandle();
            lock (Semaphores)
            {
                Semaphores[handle] = semaphore;
            }
            return handle;
        }

        /// <summary>
        /// Adds releaseCount to the semaphore's count and, unless previousCount is IntPtr.Zero,
        /// writes the count before it there. False when the count would pass the maximum.
        /// </summary>
        public static bool ReleaseSemaphore(IntPtr handle, int releaseCount, IntPtr previousCount)
        {
            Semaphore semaphore;
            lock (Semaphores)
            {
                if (!Semaphores.TryGetValue(handle, out semaphore))
                {
                    return false;
                }
            }
            try
            {
                int previous = semaphore.Release(releaseCount);
                if (previousCount != IntPtr.Zero)
                {
                    Marshal.WriteInt32(previousCount, previous);
                }
                return true;
            }
            catch (SemaphoreFullException)
            {
                return false;
            }
        }

        public static bool CloseHandle(IntPtr handle)
        {
            Semaphore semaphore;
            lock (Semaphores)
            {
                if (!Semaphores.TryGetValue(handle, out semaphore))
                {
                    return false;
                }
                Semaphores.Remove(handle);
            }
            semaphore.Dispose();
            return true;
        }
    }
}
