/*
 * Tests the multiview window, which has one DesktopViewer child per desktop and
 * PictureboxSeparator tiling, and the mini preview, using the same display helpers. Viewers are
 * reached as mviewF.Controls[i] in desktop order, so 0 is Desk 0 and 1 is Work. Drags and clicks
 * are sent as real mouse input through Run, and only after Show, because they need the controls'
 * screen coordinates. Each test disposes the form through using, except the mini preview, which is
 * closed at the end.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LorneLin.Tests {
    public class MultiviewTests : XDisplay {
        [Fact]
        public void ALiveViewerHoldsAThumbnailPerWindowScaledToTheViewer() {
            int first = StartXlogo("100x100+500+50");
            StartXlogo("100x100+500+200");
            DesktopManager desk_manager = NewManager();

            using (MultiviewForm mviewF = new MultiviewForm(desk_manager, MultiviewMode.Live)) {
                DesktopViewer viewer = (DesktopViewer)mviewF.Controls[0];
                // The expected geometry scales the window's screen rectangle by viewer size over
                // virtual screen size, with integer division. For example, a 1000-wide viewer on a
                // 2000-wide screen gives a width of 1000 × 100 / 2000 = 50 and a left of 250.
                Size screen = SystemInformation.VirtualScreen.Size;

                Assert.Equal(2, viewer.Controls.Count);
                // Each thumbnail's Tag is the Window it shows; Single fails unless exactly one
                // thumbnail matches the first window.
                Control thumbnail = viewer.Controls.Cast<Control>().Single(c => ((Window)c.Tag).Handle == first);
                Assert.Equal(viewer.Width * 100 / screen.Width, thumbnail.Width);
                Assert.Equal(viewer.Width * 500 / screen.Width, thumbnail.Left);
                Assert.Equal(viewer.Height * 50 / screen.Height, thumbnail.Top);
            }
        }

        [Fact]
        public void PictureboxSeparatorTilesThumbnailsInQuadrantsByWindow() {
            PictureBox[] pboxs = new PictureBox[3];
            PictureboxSeparator separator = new PictureboxSeparator(0, 0, 300, 200);
            for (int i = 0; i < 3; i++) {
                pboxs[i] = new PictureBox();
                // Handles 3, 2 and 1 are added in that order, so any sorting shows in the
                // resulting bounds.
                pboxs[i].Tag = new Window(3 - i, null);
                separator.AddPictureBox(pboxs[i]);
            }

            separator.ArrangeWindows();

            // The expected bounds place handle 1 top-left, handle 2 bottom-left and handle 3
            // top-right. The pictures are therefore sorted by handle and placed down the first
            // column and then the next, each in a 150x100 cell less 3 pixels.
            Assert.Equal(new Rectangle(150, 0, 147, 97), pboxs[0].Bounds);
            Assert.Equal(new Rectangle(0, 100, 147, 97), pboxs[1].Bounds);
            Assert.Equal(new Rectangle(0, 0, 147, 97), pboxs[2].Bounds);
        }

        [Fact]
        public void ADropOnAnotherViewerMovesTheWindowAndOnItsOwnRollsBack() {
            int hWnd = StartXlogo("200x200+500+50");
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Work");

            using (MultiviewForm mviewF = new MultiviewForm(desk_manager, MultiviewMode.Live)) {
                mviewF.Show();
                // Drags the window's thumbnail from Desk 0's viewer to Work's.
                Drag((DesktopViewer)mviewF.Controls[0], (DesktopViewer)mviewF.Controls[1]);

                Assert.True(desk_manager["Work"].ContainsWindow(hWnd));
                Assert.False(desk_manager["Desk 0"].ContainsWindow(hWnd));
                Assert.False(Mapped(hWnd));

                // Dropping on the viewer it came from keeps the window on Work and leaves exactly
                // one thumbnail there, with no duplicate.
                Drag((DesktopViewer)mviewF.Controls[1], (DesktopViewer)mviewF.Controls[1]);

                Assert.True(desk_manager["Work"].ContainsWindow(hWnd));
                Assert.Single(mviewF.Controls[1].Controls);
            }
        }

        [Fact]
        public void ADoubleClickOnAViewerSwitchesToItsDesktop() {
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Work");

            using (MultiviewForm mviewF = new MultiviewForm(desk_manager, MultiviewMode.Live)) {
                // A viewer without a desktop ignores it.
                DesktopViewer blank = new DesktopViewer(null, new Size(10, 10), new Size(10, 10), mviewF);
                // OnDoubleClick is protected, so reflection calls it directly on the blank viewer;
                // the test passes only if a viewer with a null desktop does not throw.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(blank, new object[] { EventArgs.Empty });

                mviewF.Show();
                Point work = mviewF.Controls[1].PointToScreen(new Point(10, 10));
                // Two clicks of button 1, 80 ms apart, form one double click inside Work's viewer.
                Run("mousemove " + work.X + " " + work.Y + " click --repeat 2 --delay 80 1");

                Assert.Equal("Work", desk_manager.ActiveDesktop.Name);
                // After the switch, the multiview is no longer visible.
                Assert.False(mviewF.Visible);
            }
        }

        /// <summary>
        /// Drags the viewer's first thumbnail with the mouse and drops it in the middle of target.
        /// </summary>
        private static void Drag(DesktopViewer viewer, DesktopViewer target) {
            Point from = viewer.Controls[0].PointToScreen(new Point(5, 5));
            Point to = target.PointToScreen(new Point(target.Width / 2, target.Height / 2));
            // The pointer moves in steps with pauses, so press, movement and release arrive as
            // separate events; the stop 5 pixels short adds a move before the final position.
            Run("mousemove " + from.X + " " + from.Y + " mousedown 1 sleep 0.5 mousemove " + (to.X - 5) + " " +
                (to.Y - 5) + " sleep 0.3 mousemove " + to.X + " " + to.Y + " sleep 0.3 mouseup 1");
        }

        [Fact]
        public void TheMiniPreviewShowsEachDesktopAndAClickSwitches() {
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Work");
            // Showing the form runs LoadDesktops, so the thumbnails exist before the loop below.
            desk_manager.MiniPreviewForm.Show();

            PictureBox work = null;
            int thumbnails = 0;
            foreach (Control control in desk_manager.MiniPreviewForm.Controls) {
                if (control is PictureBox) {
                    thumbnails++;
                    // LoadDesktops adds pictures in desktop order, so the last PictureBox found is
                    // Work's.
                    work = (PictureBox)control;
                }
            }
            // Two thumbnails, one each for Desk 0 and Work; the labels are not counted.
            Assert.Equal(2, thumbnails);

            Point click = work.PointToScreen(new Point(10, 10));
            Run("mousemove " + click.X + " " + click.Y + " click 1");

            Assert.Equal("Work", desk_manager.ActiveDesktop.Name);
            desk_manager.MiniPreviewForm.Close();
        }
    }
}
