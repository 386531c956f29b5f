/*
 * Holds global hotkeys on a hidden native window. The constructor creates the handle first,
 * because RegisterHotKey needs it. It then registers each desktop that has a HotKey, using the
 * list's current length as the id, so ids run 0, 1, 2 with no gaps. A WM_HOTKEY message carries
 * that id in WParam, which indexes the list back to its desktop, and UnregisterHotKeys frees the
 * same ids and empties the list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Registers every desktop's HotKey, and switches to that desktop when it is pressed.
    /// </summary>
    public class HotKeyManager : NativeWindow {
        private DesktopManager desk_manager;

        // Desktop of each registered hotkey, by its id
        private List<Desktop> hotkeyDesktops = new List<Desktop>();

        protected override void WndProc(ref Message m) {
            if (m.Msg == User32.WM_HOTKEY) {
                // For example, the second desktop with a hotkey was given id 1, so its key press
                // arrives with WParam 1 and selects hotkeyDesktops[1].
                desk_manager.SetActiveDesktop(hotkeyDesktops[m.WParam.ToInt32()].Name);
            }
            base.WndProc(ref m);
        }

        public void UnregisterHotKeys() {
            for (int id = 0; id < hotkeyDesktops.Count; id++) {
                User32.UnregisterHotKey(this.Handle, id);
            }
            hotkeyDesktops.Clear();
        }

        public HotKeyManager(DesktopManager desk_manager) {
            this.desk_manager = desk_manager;
            CreateParams cp = new CreateParams();
            cp.Caption = "HotKeyManager";
            this.CreateHandle(cp);

            foreach (Desktop desk in desk_manager) {
                if (desk.HotKey != null) {
                    // For example, Ctrl+Shift gives MOD_CONTROL | MOD_SHIFT, which is 2 | 4 = 6.
                    int modifiers = (desk.HotKey.CtrlPressed ? User32.MOD_CONTROL : 0) |
                        (desk.HotKey.AltPressed ? User32.MOD_ALT : 0) |
                        (desk.HotKey.ShiftPressed ? User32.MOD_SHIFT : 0);
                    // The id equals the index the desktop gets in the next line, which is what
                    // lets WndProc map WParam back to it.
                    User32.RegisterHotKey(this.Handle, hotkeyDesktops.Count, modifiers, (int)desk.HotKey.KeyPressed);
                    hotkeyDesktops.Add(desk);
                }
            }
        }
    }
}
