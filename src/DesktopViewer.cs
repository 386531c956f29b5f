using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// DesktopViewer class represents the miniture display of a
    /// Desktop manipulated by LorneLin in the MultiViewer form.
    /// </summary>
    public class DesktopViewer : PictureBox {
        /// <summary>
        /// Object which invokes this object.
        /// </summary>
        private MultiviewForm mviewF;
        /// <summary>
        /// Desktop object reference.
        /// </summary>
        private Desktop desk;
        /// <summary>
        /// ToolTip object, which holds desktop tootip.
        /// </summary>
        private ToolTip toolTip;
        /// <summary>
        /// Initial container size
        /// </summary>
        private Size containerSize;
        /// <summary>
        /// Actual Size taken by the desktop on the system screen(s)
        /// </summary>
        private Size absoluteSize;
        /// <summary>
        /// holds the relative position of the DesktopViewer object on the form.
        /// </summary>
        private short relativePos = 0;

        PictureboxSeparator pboxSeparator;

        /// <summary>
        /// Gets the desktop object.
        /// </summary>
        public Desktop Desktop {
            get { return desk; }
        }

        /// <summary>
        /// Adds PictureBoxes for each window, reprsenting the given desktop.
        /// </summary>
        /// <param name="desk">Desktop to be arranged in this desktop viewer window</param>
        public void AddControlsFromDesktop(Desktop desk) {
            if (desk == null) {
                return;
            }

            // Add PictureBoxs, representing windows in desktops.
            foreach (Window win in desk.Windows) {
                // Retain picture box, if sender is draggedwindow. Otherwise
                // add pbox's.
                if (mviewF.draggedwindow == null ||
                    mviewF.draggedwindow.Handle != win.Handle) {
                    PictureBox pbox = new PictureBox();

                    // anyhow capture screenshot for windows that does not have screen shot
                    if (win.ScreenShot == null || (win.screenShotwhenMinimized && !win.Minimized)) {
                        win.CaptureScreenShot();
                    }

                    // Scales screen coordinates down to viewer coordinates. The multiplication
                    // comes before the division so that small ratios are not truncated to zero; an
                    // absoluteSize of zero would throw.
                    pbox.Width = (containerSize.Width * win.ScreenShot.Width) / absoluteSize.Width;
                    pbox.Height = (containerSize.Height * win.ScreenShot.Height) / absoluteSize.Height;
                    pbox.Top = (containerSize.Height * win.RECT.top) / absoluteSize.Height;
                    pbox.Left = (containerSize.Width * win.RECT.left) / absoluteSize.Width;

                    // Make them resize if window is not miniture
                    if (!win.Minimized) {
                        pbox.SizeMode = PictureBoxSizeMode.StretchImage;
                    } else {
                        pbox.SizeMode = PictureBoxSizeMode.Zoom;
                    }

                    pbox.Image = win.ScreenShot;
                    pbox.Tag = win;
                    pbox.BackColor = Color.Transparent;
                    pbox.MouseDown += new MouseEventHandler(pbox_viewer_MouseDown);
                    toolTip.SetToolTip(pbox, win.Text + ". " + desk.Name);
                    this.Controls.Add(pbox);
                }
            }
        }

        public void ArrangePictureBoxs() {
            // Rebuilt on every call, so each arrangement starts from a fresh quadrant tree
            // covering the whole viewer; the previous tree is dropped.
            pboxSeparator = new PictureboxSeparator(0, 0, this.Width, this.Height);

            // Every child control is treated as a PictureBox whose Tag is a Window, because
            // ComparePBoxs casts the Tag to IComparable when sorting.
            foreach (PictureBox pbox in this.Controls) {
                pboxSeparator.AddPictureBox(pbox);
            }

            pboxSeparator.ArrangeWindows();
        }

        public void DeArrangePictureBoxs() {
            foreach (PictureBox pbox in this.Controls) {
                // Restores the proportional layout from AddControlsFromDesktop, undoing
                // ArrangePictureBoxs. Integer division truncates: with a 200 px wide viewer, a
                // 1920 px desktop and a 960 px screenshot, the width is 200*960/1920 = 100.
                pbox.Width = (containerSize.Width * ((Window)pbox.Tag).ScreenShot.Width) / absoluteSize.Width;
                pbox.Height = (containerSize.Height * ((Window)pbox.Tag).ScreenShot.Height) / absoluteSize.Height;
                pbox.Top = (containerSize.Height * ((Window)pbox.Tag).RECT.top) / absoluteSize.Height;
                pbox.Left = (containerSize.Width * ((Window)pbox.Tag).RECT.left) / absoluteSize.Width;
            }
        }

        /// <summary>
        /// Represents MouseDown event of the PictureBoxes, on the desktop viewers.
        /// This is used to provide drag and drop facility to the windows.
        /// </summary>
        private void pbox_viewer_MouseDown(object sender, MouseEventArgs e) {
            // Enable window drag drop, only if left button clicked.
            if (e.Button != MouseButtons.Left) {
                return;
            }

            ((PictureBox)sender).Visible = false;

            DragDropPreviewForm dragPreview =
                new DragDropPreviewForm((PictureBox)sender, (DesktopViewer)((PictureBox)sender).Parent);

            dragPreview.ShowDialog();

            if (dragPreview.RollBack) {
                ((PictureBox)sender).Visible = true;

                if (mviewF.MultiviewMode == MultiviewMode.Arranged) {
                    mviewF.ArrangeWindows();
                }
            } else {
                ((Window)((PictureBox)sender).Tag).MoveToDesktop(dragPreview.NewViewer.Desktop.Name);
                PictureBox senderpBox = (PictureBox)sender;
                senderpBox.Parent = dragPreview.NewViewer;
                senderpBox.Visible = true;

                if (mviewF.arrangeWindows) {
                    mviewF.ArrangeWindows();
                }

                mviewF.DrawDesktops();
            }

            // A form shown with ShowDialog is not disposed when it closes.
            dragPreview.Dispose();

            // Focus is returned to the form containing the viewers once the modal preview has
            // closed.
            this.Parent.Focus();
        }

        /// <summary>
        /// Gets or sets the relative-position of the window.
        /// </summary>
        public short RelativePosition {
            get { return relativePos; }
            set {
                if (relativePos == value) {
                    return;
                }

                relativePos = value;

                // Positions fill a 2x2 grid with 10 px margins and a 20 px gap, using this
                // viewer's own size. A 300x200 viewer at position 4 ends up at (320, 220).
                // Position 5 parks the viewer off screen, and any other value leaves the location
                // unchanged.
                switch (relativePos) {
                    case 1: {
                            this.Left = 10;
                            this.Top = 10;
                            break;
                        }
                    case 2: {
                            this.Top = this.Height + 20;
                            this.Left = 10;
                            break;
                        }
                    case 3: {
                            this.Top = 10;
                            this.Left = this.Width + 20;
                            break;
                        }
                    case 4: {
                            this.Top = this.Height + 20;
                            this.Left = this.Width + 20;
                            break;
                        }
                    case 5: {
                            this.Top = -5000;
                            this.Left = -5000;
                            break;
                        }
                }
            }
        }

        private void DesktopViewer_DoubleClick(object sender, EventArgs e) {
            // A viewer built without a desktop has nothing to switch to.
            if (desk == null) {
                return;
            }

            // Switching desktops ends the overview, so the form is closed right after.
            desk.OwnerManager.SetActiveDesktop(desk.Name, false);
            mviewF.Close();
        }

        /// <summary>
        /// Constructor which initalizes the DesktopViewer with given desktop object.
        /// </summary>
        public DesktopViewer(Desktop desk, Size containerSize, Size absoluteSize, MultiviewForm mviewF) {
            this.mviewF = mviewF;

            // Desktop viewer window size.
            this.Size = this.containerSize = containerSize;
            this.absoluteSize = absoluteSize;

            this.desk = desk;
            this.SizeMode = PictureBoxSizeMode.StretchImage;

            toolTip = new ToolTip();

            // Add windows only if desktop is not null
            if (desk != null) {
                if (mviewF.MultiviewMode == MultiviewMode.Live) {
                    // Add live window screenshot
                    this.AddControlsFromDesktop(desk);

                    // if desktop has wallpaper, show that
                    if (desk.WallPaper != null && desk.WallPaper != "" &&
                        SettingsManager.ShowDesksImagesinMultiView) {
                        // Image.FromFile keeps the file open for as long as the image lives, so a
                        // copy is shown and the file's image is disposed at once.
                        using (Image wallpaper = Image.FromFile(desk.WallPaper)) {
                            Image = new Bitmap(wallpaper);
                        }
                    }
                } else if (mviewF.MultiviewMode == MultiviewMode.Snap) {
                    // Show previously captured desktop image.
                    Image = desk.ScreenShot;
                }

                toolTip.SetToolTip(this, desk.Name);

                // show default image if no windows and no background images present.
                if (this.Image == null) {
                    // Only a viewer with a desktop gets a fallback image; a null desktop leaves
                    // the viewer blank.
                    Image = Properties.Resources.DeskX5;
                }
            }

            this.DoubleClick += new EventHandler(DesktopViewer_DoubleClick);
        }
    }

    /// <summary>
    /// Recursively tiles thumbnails into quadrants. Each level splits the region into four
    /// quadrants separated by 3 px gaps until each quadrant holds one thumbnail.
    /// </summary>
    public class PictureboxSeparator {
        private int left;
        private int top;
        private int width;
        private int height;
        private List<PictureboxSeparator> innerSeparators;
        private List<PictureBox> pictureBoxs;

        public int Left {
            get { return left; }
            set { left = value; }
        }

        public int Top {
            get { return top; }
            set {top = value; }
        }

        public int Width {
            get { return width; }
            set { width = value; }
        }

        public int Height {
            get { return height; }
            set { height = value; }
        }

        public Point Location {
            get { return new Point(left, top); }
            set { left = value.X; top = value.Y; }
        }

        public Size Size {
            get { return new Size(width, height); }
            set { width = value.Width; height = value.Height; }
        }

        

       internal static int ComparePBoxs(PictureBox p1, PictureBox p2) {
            return ((IComparable)p1.Tag).CompareTo(p2.Tag);
        }

        Comparison<PictureBox> pictureBoxComparer = new Comparison<PictureBox>(PictureboxSeparator.ComparePBoxs);

        public PictureboxSeparator(int left, int top, int width, int height) {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;

            pictureBoxs = new List<PictureBox>();
        }

        public List<PictureBox> PictureBoxs {
            get { return pictureBoxs; }
        }

        public void AddPictureBox(PictureBox pbox) {
            pictureBoxs.Add(pbox);
        }

        public void Split() {
            innerSeparators = new List<PictureboxSeparator>(4);
            // Leaves room for the 3 px gap; the remaining 3 px stay unused. A 300x200 region gives
            // four 147x97 quadrants, at offsets 0 and 150 horizontally and 0 and 100 vertically.
            Size separatorSize = new Size((this.width - 6) / 2, (this.height - 6) / 2);
            // Order is top-left, bottom-left, top-right, bottom-right, which sets where index i %
            // 4 lands.
            innerSeparators.Add(new PictureboxSeparator(this.left, this.top, separatorSize.Width, separatorSize.Height));
            innerSeparators.Add(new PictureboxSeparator(this.left, this.top + separatorSize.Height + 3, separatorSize.Width, separatorSize.Height));
            innerSeparators.Add(new PictureboxSeparator(this.left + separatorSize.Width + 3, this.top, separatorSize.Width, separatorSize.Height));
            innerSeparators.Add(new PictureboxSeparator(this.left + separatorSize.Width + 3, this.top + separatorSize.Height + 3, separatorSize.Width, separatorSize.Height));
        }

        public void ArrangeWindows() {
            if (pictureBoxs.Count > 1) {
                // Sorting first keeps the placement stable between calls, so thumbnails land in
                // the same quadrants.
                pictureBoxs.Sort(pictureBoxComparer);
                this.Split();

                for (int i = 0; i < pictureBoxs.Count; i++) {
                    // Round-robin distribution: with 6 boxes, quadrants 0 and 1 get two each and
                    // quadrants 2 and 3 get one. A quadrant that gets none stays empty.
                    innerSeparators[i % 4].AddPictureBox(pictureBoxs[i]);
                }

                for (int j = 0; j < 4; j++) {
                    innerSeparators[j].ArrangeWindows();
                }
            } else if (pictureBoxs.Count == 1) {
                // A single thumbnail fills its whole quadrant and ignores its aspect ratio.
                // Because the region shrinks at every split, deep nesting can give zero or
                // negative sizes when there are many windows.
                pictureBoxs[0].Width = this.Width;
                pictureBoxs[0].Height = this.Height;
                pictureBoxs[0].Location = this.Location;
            }
        }
    }
}
