/*
 * Shows one thumbnail per desktop in a single row, in a top-most tool window. Each time the form
 * becomes visible, OnVisibleChanged calls LoadDesktops, which drops the old controls and builds a
 * picture and a name label for each desktop the manager holds now. The active desktop's label is
 * highlighted and the form is sized to fit the row. Each picture carries its Desktop in Tag, and a
 * click on it switches the manager to that desktop by name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Small dialog with a thumbnail of each desktop; a click on one switches to it.
    /// </summary>
    public class MiniPreviewForm : Form {
        private DesktopManager desk_manager;

        /// <summary>
        /// Builds the thumbnails again from the desktops, the active one marked.
        /// </summary>
        public void LoadDesktops() {
            // Clearing first keeps repeated shows from stacking a new row on the old one.
            this.Controls.Clear();
            int left = 10;
            foreach (Desktop desk in desk_manager) {
                PictureBox pbox = new PictureBox();
                pbox.SetBounds(left, 10, 120, 90);
                pbox.SizeMode = PictureBoxSizeMode.StretchImage;
                // A desktop without a screenshot shows the DeskX5 resource image instead.
                pbox.Image = desk.ScreenShot != null ? desk.ScreenShot : Properties.Resources.DeskX5;
                // pbox_Click reads the Tag back to learn which desktop was clicked.
                pbox.Tag = desk;
                pbox.Click += new EventHandler(pbox_Click);
                this.Controls.Add(pbox);

                Label label = new Label();
                label.SetBounds(left, 105, 120, 20);
                label.TextAlign = ContentAlignment.MiddleCenter;
                label.Text = desk.Name;
                if (desk == desk_manager.ActiveDesktop) {
                    label.BackColor = SystemColors.Highlight;
                    label.ForeColor = SystemColors.HighlightText;
                }
                this.Controls.Add(label);
                // Each column is 120 pixels wide plus a 10-pixel gap.
                left += 130;
            }
            // The width is the final left, so two desktops give 10 + 2 × 130 = 270, which is 10
            // pixels past the last picture's right edge at 260.
            this.ClientSize = new Size(left, 135);
        }

        private void pbox_Click(object sender, EventArgs e) {
            desk_manager.SetActiveDesktop(((Desktop)((PictureBox)sender).Tag).Name);
        }

        protected override void OnVisibleChanged(EventArgs e) {
            if (this.Visible) {
                // Rebuilding on every show picks up desktops added or renamed since the last show,
                // and the current active one.
                LoadDesktops();
            }
            base.OnVisibleChanged(e);
        }

        public MiniPreviewForm(DesktopManager desk_manager) {
            this.desk_manager = desk_manager;
            this.Text = "Mini preview";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            // Manual start position makes Location take effect: 10 pixels from the left and 200
            // above the bottom of the primary working area.
            this.Location = new Point(10, Screen.PrimaryScreen.WorkingArea.Bottom - 200);
        }
    }
}
