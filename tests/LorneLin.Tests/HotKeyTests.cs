/*
 * Tests global hotkeys end to end. A config with One on Ctrl+Alt+A and Two on Ctrl+F2 is written
 * before the manager is created, HotKeyManager registers both, and key presses are sent through
 * Run. The first window is started before NewManager, so it is captured into One, the desktop that
 * starts active.
 */
using System.IO;
using Xunit;

namespace LorneLin.Tests {
    public class HotKeyTests : XDisplay {
        [Fact]
        public void ADesktopsHotKeySwitchesToIt() {
            File.WriteAllText(ConfigPath,
                "<ConfigRoot><Desktops>" +
                "<Desktop><Name>One</Name><Wallpaper /><WallpaperStyle>Stretch</WallpaperStyle><BackgroundColor>Black</BackgroundColor>" +
                "<HotKey Ctrl=\"True\" Alt=\"True\" Shift=\"False\" KeyCode=\"A\" /></Desktop>" +
                "<Desktop><Name>Two</Name><Wallpaper /><WallpaperStyle>Stretch</WallpaperStyle><BackgroundColor>Black</BackgroundColor>" +
                "<HotKey Ctrl=\"True\" Alt=\"False\" Shift=\"False\" KeyCode=\"F2\" /></Desktop>" +
                "</Desktops><Preferences /></ConfigRoot>");
            int one = StartXlogo("100x100+500+50");
            DesktopManager desk_manager = NewManager();
            HotKeyManager hotkey_manager = new HotKeyManager(desk_manager);

            Run("key ctrl+F2");
            Assert.Equal("Two", desk_manager.ActiveDesktop.Name);
            Assert.False(Mapped(one));

            // Started while Two is active, so it belongs to Two and is hidden after switching back
            // to One.
            int two = StartXlogo("100x100+500+200");
            Run("key ctrl+alt+a");
            // Releasing the hotkeys before the asserts frees the combinations even when an
            // assertion then fails.
            hotkey_manager.UnregisterHotKeys();

            Assert.Equal("One", desk_manager.ActiveDesktop.Name);
            Assert.True(Mapped(one));
            Assert.False(Mapped(two));
        }
    }
}
