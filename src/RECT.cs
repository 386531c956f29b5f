using System.Runtime.InteropServices;

namespace LorneLin {
    /// <summary>
    /// The Win32 RECT: a window's edges in screen coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
