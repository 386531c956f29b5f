using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LorneLin {
    /// <summary>
    /// A virtual desktop: its own top-level windows, wallpaper and colour.
    /// </summary>
    public class Desktop {
        private string name;
        private DesktopManager ownerManager;
        private WindowCollection windows;
        private TreeNode treeNode;
        private string wallPaper = "";
        private WallPaperStyle wallPaperStyle = WallPaperStyle.Stretch;
        private Color backColor = Color.Black;
        private HotKey hotKey;
        private Image screenShot;

        /// <summary>
        /// Gets or sets the name, which is also the text of the desktop's TreeNode.
        /// </summary>
        public string Name {
            get { return name; }
            set {
                name = value;
                treeNode.Text = value;
            }
        }

        public WindowCollection Windows {
            get { return windows; }
        }

        public TreeNode TreeNode {
            get { return treeNode; }
        }

        public DesktopManager OwnerManager {
            get { return ownerManager; }
        }

        /// <summary>
        /// Path of the wallpaper's file, empty for none.
        /// </summary>
        public string WallPaper {
            get { return wallPaper; }
            set { wallPaper = value; }
        }

        public WallPaperStyle WallPaperStyle {
            get { return wallPaperStyle; }
            set { wallPaperStyle = value; }
        }

        public Color BackColor {
            get { return backColor; }
            set { backColor = value; }
        }

        public HotKey HotKey {
            get { return hotKey; }
            set { hotKey = value; }
        }

        public Image ScreenShot {
            get { return screenShot; }
        }

        public bool ContainsWindow(int hWnd) {
            return windows.ContainsWindow(hWnd);
        }

        public void CaptureScreenShot() {
            Rectangle bounds = SystemInformation.VirtualScreen;
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bitmap)) {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            screenShot = bitmap;
        }

        /// <summary>
        /// Adds the visible, titled top-level windows of other programs that no desktop of the
        /// manager holds yet, and drops the windows that no longer exist.
        /// </summary>
        public void UpdateWindows() {
            List<int> closed = new List<int>();
            foreach (Window window in windows) {
                if (!User32.IsWindow(window.Handle)) {
                    closed.Add(window.Handle);
                }
            }
            foreach (int hWnd in closed) {
                windows.RemoveWindow(hWnd);
            }

            User32.EnumWindows(new User32.EnumWindowsProc(AddWindow), 0);
        }

        private bool AddWindow(int hWnd, int lParam) {
            int processId;
            User32.GetWindowThreadProcessId(hWnd, out processId);

            if (User32.IsWindowVisible(hWnd) && processId != Process.GetCurrentProcess().Id &&
                !ownerManager.ContainsWindow(hWnd)) {
                Window window = new Window(hWnd, this);
                if (window.Text != "") {
                    windows.AddWindow(window);
                }
            }
            return true;
        }

        /// <summary>
        /// Hides this desktop's windows, after taking in the windows opened while it was active
        /// and a screenshot of each.
        /// </summary>
        public void SetInactive() {
            UpdateWindows();

            foreach (Window window in windows) {
                if (window.Visible) {
                    window.CaptureScreenShot();
                }
            }

            windows.DeactivateWindows();
        }

        /// <summary>
        /// Shows this desktop's windows, its wallpaper and its colour.
        /// </summary>
        public void SetActive() {
            windows.ActivateWindows();

            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop");
            key.SetValue("WallpaperStyle", wallPaperStyle == WallPaperStyle.Stretch ? "2" : "0");
            key.SetValue("TileWallpaper", wallPaperStyle == WallPaperStyle.Tile ? "1" : "0");
            key.Close();

            User32.SystemParametersInfo(User32.SPI_SETDESKWALLPAPER, 0, wallPaper,
                User32.SPIF_UPDATEINIFILE | User32.SPIF_SENDWININICHANGE);
            User32.SetSysColors(1, new int[] { User32.COLOR_DESKTOP },
                new int[] { ColorTranslator.ToWin32(backColor) });
        }

        public Desktop(string name, DesktopManager ownerManager) {
            this.treeNode = new TreeNode(name);
            this.Name = name;
            this.ownerManager = ownerManager;
            this.windows = new WindowCollection();
        }
    }
}
