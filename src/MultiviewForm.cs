using System.Drawing;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Shows every desktop in a DesktopViewer; a window's thumbnail can be dragged to another
    /// desktop, and a double-click on a viewer switches to its desktop.
    /// </summary>
    public class MultiviewForm : Form {
        private DesktopManager desk_manager;
        private MultiviewMode mode;

        /// <summary>
        /// The window whose thumbnail is being dragged, while it is.
        /// </summary>
        internal Window draggedwindow = null;

        /// <summary>
        /// Whether the thumbnails are tiled in quadrants.
        /// </summary>
        internal bool arrangeWindows;

        public MultiviewMode MultiviewMode {
            get { return mode; }
        }

        /// <summary>
        /// Tiles the thumbnails of every viewer.
        /// </summary>
        public void ArrangeWindows() {
            foreach (DesktopViewer viewer in this.Controls) {
                viewer.ArrangePictureBoxs();
            }
        }

        /// <summary>
        /// Lays the viewers out from the desktops, with their windows' thumbnails.
        /// </summary>
        public void DrawDesktops() {
            if (this.Controls.Count == 0) {
                Size viewerSize = new Size((ClientSize.Width - 30) / 2, (ClientSize.Height - 30) / 2);
                short position = 1;
                foreach (Desktop desk in desk_manager) {
                    DesktopViewer viewer = new DesktopViewer(desk, viewerSize, SystemInformation.VirtualScreen.Size, this);
                    viewer.RelativePosition = position < 5 ? position++ : (short)5;
                    this.Controls.Add(viewer);
                }
            }

            if (mode != MultiviewMode.Snap) {
                foreach (DesktopViewer viewer in this.Controls) {
                    viewer.Controls.Clear();
                    viewer.AddControlsFromDesktop(viewer.Desktop);
                }
            }

            if (arrangeWindows) {
                ArrangeWindows();
            }
        }

        public MultiviewForm(DesktopManager desk_manager, MultiviewMode mode) {
            this.desk_manager = desk_manager;
            this.mode = mode;
            this.arrangeWindows = mode == MultiviewMode.Arranged;

            this.Text = "Multiview: " + mode;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.WorkingArea;
            this.BackColor = SettingsManager.defaultMviewBackColor;

            DrawDesktops();
        }
    }
}
