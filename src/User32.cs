/*
 * Declares the user32.dll functions and constants used to enumerate and inspect top-level windows,
 * show and hide them, set the wallpaper and desktop color, and register global hotkeys. Most
 * signatures pass window handles as int, but the hotkey pair takes IntPtr, which HotKeyManager
 * supplies from NativeWindow.Handle. The MOD_ values are bit flags that are ORed together, and
 * WM_HOTKEY is the message id HotKeyManager watches for.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LorneLin {
    /// <summary>
    /// The user32.dll functions LorneLin calls.
    /// </summary>
    internal static class User32 {
        public const int SW_HIDE = 0;
        public const int SW_SHOW = 5;
        public const int SW_RESTORE = 9;
        public const int SPI_SETDESKWALLPAPER = 20;
        public const int SPIF_UPDATEINIFILE = 1;
        public const int SPIF_SENDWININICHANGE = 2;
        public const int COLOR_DESKTOP = 1;
        public const int MOD_ALT = 1;
        public const int MOD_CONTROL = 2;
        public const int MOD_SHIFT = 4;
        public const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// EnumWindows calls this once per top-level window, passing back its own lParam; returning
        /// false stops the enumeration.
        /// </summary>
        public delegate bool EnumWindowsProc(int hWnd, int lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc callback, int lParam);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(int hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(int hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(int hWnd);

        /// <summary>
        /// Copies at most maxCount − 1 characters into text and returns how many were copied, so
        /// the builder needs a capacity of at least maxCount.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowText(int hWnd, StringBuilder text, int maxCount);

        /// <summary>
        /// The thread id is the return value; the process id comes out through processId.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(int hWnd, out int processId);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(int hWnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(int hWnd, int nCmdShow);

        /// <summary>
        /// With SPI_SETDESKWALLPAPER, file is the image path, and winIni takes the SPIF flags ORed
        /// together.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(int action, int param, string file, int winIni);

        /// <summary>
        /// count is the length of both parallel arrays; elements holds indexes such as
        /// COLOR_DESKTOP, and colors holds the matching RGB values.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetSysColors(int count, int[] elements, int[] colors);

        /// <summary>
        /// Returns false when the combination cannot be registered, for example when it is already
        /// taken.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, int vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
