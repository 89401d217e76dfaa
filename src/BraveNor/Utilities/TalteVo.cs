using System;
using System.Runtime.InteropServices;

namespace BraveNor.Utilities
{
    public class TalteVo
    {
        public TalteVo()
        {
        }

        [DllImport("User32.dll")]
        public static extern bool LockWorkStation();

        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("Kernel32.dll")]
        private static extern UInt32 GetLastError();

        /// <summary>
        /// Get the idle time since the last input in milliseconds
        /// </summary>
        public static int GetIdleTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            // GetLastInputInfo requires cbSize set to the struct size before the call.
            lastInPut.cbSize = (uint)LASTINPUTINFO.SizeOf;
            GetLastInputInfo(ref lastInPut);

            // Unsigned subtraction stays correct when TickCount wraps, e.g. 5 - 4294967291 gives
            // 10 ms as uint.
            return (int)((uint)Environment.TickCount - lastInPut.dwTime);
        }

        /// <summary>
        /// Get the milliseconds elapsed since the system started, as the unsigned 32-bit count
        /// that GetLastInputTime also uses, so the two can be compared after 24.9 days.
        /// </summary>
        public static long GetTickCount()
        {
            return (uint)Environment.TickCount;
        }

        public static long GetLastInputTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();

            lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);

            // On failure the Win32 error code becomes the exception message.
            if (!GetLastInputInfo(ref lastInPut))
            {
                throw new Exception(Marshal.GetLastWin32Error().ToString());
            }
            // Raw tick value of the last input, on the same clock as GetTickCount, not an idle
            // duration.
            return lastInPut.dwTime;
        }
    }

    /// <summary>
    /// Field order and 32-bit widths must match the native struct layout, so do not reorder or add
    /// fields.
    /// </summary>
    internal struct LASTINPUTINFO
    {
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 cbSize;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwTime;

        public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
    }
}
