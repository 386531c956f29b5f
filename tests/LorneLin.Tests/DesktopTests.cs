/*
 * Runs DesktopManager against real windows on a display supplied by the XDisplay base class, which
 * also provides StartXlogo, Mapped, Run, NewManager and ConfigPath. Each test builds its own
 * manager with NewManager, so whether a window is started before or after that call decides which
 * desktop captures it. The tests cover capture at start, switching, wallpaper and color, saving
 * and reloading the config, moving a window and showing all windows.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace LorneLin.Tests {
    public class DesktopTests : XDisplay {
        [Fact]
        public void OpenWindowsAreCapturedIntoDesk0() {
            // The geometry strings are width x height + x + y; both windows exist before the
            // manager is created, so its first scan finds them.
            int first = StartXlogo("100x100+500+50");
            int second = StartXlogo("100x100+500+200");

            DesktopManager desk_manager = NewManager();

            Assert.Equal(1, desk_manager.Count);
            Assert.Equal("Desk 0", desk_manager.ActiveDesktop.Name);
            Assert.Equal(2, desk_manager.ActiveDesktop.Windows.Count);
            Assert.True(desk_manager.ActiveDesktop.ContainsWindow(first));
            Assert.True(desk_manager.ActiveDesktop.ContainsWindow(second));
        }

        [Fact]
        public void SwitchingHidesOneDesktopsWindowsAndShowsTheOthers() {
            int first = StartXlogo("100x100+500+50");
            DesktopManager desk_manager = NewManager();
            // CreateDesktop does not switch, so Desk 0 stays active until SetActiveDesktop.
            desk_manager.CreateDesktop("Work");

            desk_manager.SetActiveDesktop("Work");
            Assert.False(Mapped(first));

            // A window opened while Work is active belongs to Work.
            int second = StartXlogo("100x100+500+200");
            desk_manager.SetActiveDesktop("Desk 0");

            Assert.True(Mapped(first));
            // The second window belongs to Work, so switching back to Desk 0 hides it.
            Assert.False(Mapped(second));
            Assert.True(desk_manager["Work"].ContainsWindow(second));
        }

        [Fact]
        public void SwitchingShowsTheDesktopsWallpaper() {
            // An 8x8 solid red 24-bit BMP is written to the temp folder, so the wallpaper has one
            // color at every pixel.
            string wallpaper = Path.Combine(Path.GetTempPath(), "lornelin-red.bmp");
            using (Bitmap red = new Bitmap(8, 8, PixelFormat.Format24bppRgb)) {
                using (Graphics g = Graphics.FromImage(red)) {
                    g.Clear(Color.Red);
                }
                red.Save(wallpaper, ImageFormat.Bmp);
            }
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Red");
            desk_manager["Red"].WallPaper = wallpaper;
            // Desk 0 gets a blue background, so each desktop shows a different color at the
            // sampled point.
            desk_manager["Desk 0"].BackColor = Color.Blue;

            desk_manager.SetActiveDesktop("Red");
            Assert.Equal(Color.Red.ToArgb(), RootPixel());

            desk_manager.SetActiveDesktop("Desk 0");
            Assert.Equal(Color.Blue.ToArgb(), RootPixel());
        }

        private static int RootPixel() {
            using (Bitmap pixel = new Bitmap(1, 1)) {
                using (Graphics g = Graphics.FromImage(pixel)) {
                    // Samples one pixel 5 pixels in from the bottom-right corner of the primary
                    // screen, away from the small test windows near the top.
                    g.CopyFromScreen(Screen.PrimaryScreen.Bounds.Right - 5, Screen.PrimaryScreen.Bounds.Bottom - 5, 0, 0, new Size(1, 1));
                }
                return pixel.GetPixel(0, 0).ToArgb();
            }
        }

        [Fact]
        public void DesktopsAndPreferencesAreSavedToConfigAndReadBack() {
            // This config is written before the first manager, so that manager starts from the
            // Home desktop and AllowRestoreWindows False rather than only Desk 0.
            File.WriteAllText(ConfigPath,
                "<ConfigRoot><Desktops><Desktop><Name>Home</Name><Wallpaper>home.bmp</Wallpaper>" +
                "<WallpaperStyle>Tile</WallpaperStyle><BackgroundColor>Red</BackgroundColor>" +
                "<HotKey Ctrl=\"True\" Alt=\"False\" Shift=\"True\" KeyCode=\"F2\" /></Desktop></Desktops>" +
                "<Preferences><AllowRestoreWindows>False</AllowRestoreWindows></Preferences></ConfigRoot>");
            DesktopManager desk_manager = NewManager();
            Assert.True(desk_manager.CreateDesktop("Work"));
            // A second desktop with the same name is refused.
            Assert.False(desk_manager.CreateDesktop("Work"));
            desk_manager["Work"].BackColor = Color.FromArgb(1, 2, 3);
            desk_manager["Work"].HotKey = new HotKey(false, true, false, Keys.D1);
            desk_manager.CreateDesktop("Temp");
            // No explicit save follows these changes, yet read_back must see only Home and Play,
            // so each change has to reach the file as it is made.
            desk_manager.RenameDesktop("Work", "Play");
            desk_manager.RemoveDesktop("Temp");

            SettingsManager.AllowRestoreWindows = true;
            DesktopManager read_back = NewManager();

            Assert.Equal(2, read_back.Count);
            Desktop home = read_back[0];
            Assert.Equal("Home", home.Name);
            Assert.Equal("home.bmp", home.WallPaper);
            Assert.Equal(WallPaperStyle.Tile, home.WallPaperStyle);
            Assert.Equal(Color.Red, home.BackColor);
            Assert.True(home.HotKey.CtrlPressed && home.HotKey.ShiftPressed && !home.HotKey.AltPressed);
            Assert.Equal(Keys.F2, home.HotKey.KeyPressed);
            Assert.Equal("Play", read_back[1].Name);
            // The rename also has to update the desktop's tree node text.
            Assert.Equal("Play", read_back[1].TreeNode.Text);
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), read_back[1].BackColor.ToArgb());
            Assert.Equal(Keys.D1, read_back[1].HotKey.KeyPressed);
            Assert.False(SettingsManager.AllowRestoreWindows);

            // Turned off, the desktops are no longer loaded at the next start.
            SettingsManager.LoadConfigFile = false;
            read_back.settings_manager.SaveSettings();
            SettingsManager.LoadConfigFile = true;
            read_back = NewManager();
            Assert.False(SettingsManager.LoadConfigFile);
            Assert.Equal("Desk 0", read_back.ActiveDesktop.Name);
            Assert.Equal(1, read_back.Count);
        }

        [Fact]
        public void AWindowMovedToAnotherDesktopIsHiddenThere() {
            int hWnd = StartXlogo("100x100+500+50");
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Work");

            // The window moves itself to the named desktop through its own entry in the active
            // desktop's Windows.
            desk_manager.ActiveDesktop.Windows[hWnd].MoveToDesktop("Work");

            Assert.False(desk_manager["Desk 0"].ContainsWindow(hWnd));
            Assert.True(desk_manager["Work"].ContainsWindow(hWnd));
            Assert.False(Mapped(hWnd));
            desk_manager.SetActiveDesktop("Work");
            Assert.True(Mapped(hWnd));
        }

        [Fact]
        public void ShowAllWindowsShowsTheWindowsOfEveryDesktop() {
            int hWnd = StartXlogo("100x100+500+50");
            DesktopManager desk_manager = NewManager();
            desk_manager.CreateDesktop("Work");
            desk_manager.SetActiveDesktop("Work");

            // The window belongs to Desk 0 and is hidden while Work is active, so it is mapped
            // only if ShowAllWindows also shows other desktops' windows.
            desk_manager.ShowAllWindows();

            Assert.True(Mapped(hWnd));
        }
    }
}
