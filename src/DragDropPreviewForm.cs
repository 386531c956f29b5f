using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Carries a window's thumbnail under the pointer while the left button is held, and tells
    /// on which desktop's viewer it was dropped.
    /// </summary>
    public class DragDropPreviewForm : Form {
        private DesktopViewer viewer;
        private MultiviewForm mviewF;
        private DesktopViewer newViewer;
        private Point grip;

        /// <summary>
        /// True when the thumbnail was not dropped on another desktop's viewer.
        /// </summary>
        public bool RollBack {
            get { return newViewer == null; }
        }

        /// <summary>
        /// The viewer of the desktop the thumbnail was dropped on.
        /// </summary>
        public DesktopViewer NewViewer {
            get { return newViewer; }
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            this.Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            this.Location = new Point(Cursor.Position.X - grip.X, Cursor.Position.Y - grip.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            DesktopViewer target = mviewF.GetChildAtPoint(mviewF.PointToClient(Cursor.Position)) as DesktopViewer;
            if (target != viewer) {
                newViewer = target;
            }
            this.Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e) {
            mviewF.draggedwindow = null;
            base.OnFormClosed(e);
        }

        public DragDropPreviewForm(PictureBox pbox, DesktopViewer viewer) {
            this.viewer = viewer;
            this.mviewF = (MultiviewForm)viewer.Parent;
            mviewF.draggedwindow = (Window)pbox.Tag;

            grip = pbox.PointToClient(Cursor.Position);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = new Rectangle(Cursor.Position.X - grip.X, Cursor.Position.Y - grip.Y, pbox.Width, pbox.Height);
            this.BackgroundImage = pbox.Image;
            this.BackgroundImageLayout = ImageLayout.Stretch;
        }
    }
}
