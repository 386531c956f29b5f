using System;
using System.Windows.Forms;

namespace LorneLin {
    internal static class Program {
        /// <summary>
        /// Captures the open windows, makes the desktops of config.xml and runs the
        /// Configuration Form; every window is shown again when it closes.
        /// </summary>
        [STAThread]
        private static void Main() {
            Application.EnableVisualStyles();

            DesktopManager desk_manager = new DesktopManager(null);
            desk_manager.settings_manager.ExecuteSettings();
            desk_manager.MiniPreviewForm = new MiniPreviewForm(desk_manager);
            DesktopManager.hotkey_manager = new HotKeyManager(desk_manager);

            Application.Run(new ConfigurationForm(desk_manager));

            DesktopManager.hotkey_manager.UnregisterHotKeys();
            desk_manager.ShowAllWindows();
        }
    }
}
