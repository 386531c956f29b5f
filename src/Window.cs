using System;
using System.Drawing;
using System.Text;

namespace LorneLin {
    /// <summary>
    /// A top-level window held by a Desktop.
    /// </summary>
    public class Window : IComparable {
        private int handle;
        private Desktop desktop;
        private bool shared = false;
        private Image screenShot;

        /// <summary>
        /// True when the screenshot was taken while the window was minimized.
        /// </summary>
        public bool screenShotwhenMinimized = false;

        public int Handle {
            get { return handle; }
        }

        public string Text {
            get {
                StringBuilder text = new StringBuilder(256);
                User32.GetWindowText(handle, text, text.Capacity);
                return text.ToString();
            }
        }

        public bool Visible {
            get { return User32.IsWindowVisible(handle); }
            set { User32.ShowWindow(handle, value ? User32.SW_SHOW : User32.SW_HIDE); }
        }

        public bool Minimized {
            get { return User32.IsIconic(handle); }
        }

        public RECT RECT {
            get {
                RECT rect;
                User32.GetWindowRect(handle, out rect);
                return rect;
            }
        }

        /// <summary>
        /// A shared window stays visible whatever desktop is active.
        /// </summary>
        public bool Shared {
            get { return shared; }
            set { shared = value; }
        }

        public Image ScreenShot {
            get { return screenShot; }
        }

        public void CaptureScreenShot() {
            RECT rect = this.RECT;
            Bitmap bitmap = new Bitmap(rect.right - rect.left, rect.bottom - rect.top);
            using (Graphics g = Graphics.FromImage(bitmap)) {
                g.CopyFromScreen(rect.left, rect.top, 0, 0, bitmap.Size);
            }
            screenShot = bitmap;
            screenShotwhenMinimized = Minimized;
        }

        public void Restore() {
            User32.ShowWindow(handle, User32.SW_RESTORE);
        }

        /// <summary>
        /// Moves the window to the named desktop, shown only if that desktop is the active one.
        /// </summary>
        public void MoveToDesktop(string deskName) {
            Desktop target = desktop.OwnerManager[deskName];
            desktop.Windows.RemoveWindow(handle);
            desktop = target;
            target.Windows.AddWindow(this);
            Visible = target == target.OwnerManager.ActiveDesktop;
        }

        public int CompareTo(object obj) {
            return handle.CompareTo(((Window)obj).handle);
        }

        public Window(int hWnd, Desktop desktop) {
            this.handle = hWnd;
            this.desktop = desktop;
        }
    }
}
