/*
 * Holds one key combination as three modifier flags and a key, set once by the constructor and
 * only read afterwards; HotKeyManager turns these into a system hotkey registration.
 */
using System.Windows.Forms;

namespace LorneLin {
    /// <summary>
    /// Key combination that switches to a desktop.
    /// </summary>
    public class HotKey {
        private bool ctrl;
        private bool alt;
        private bool shift;
        private Keys key;

        public bool CtrlPressed {
            get { return ctrl; }
        }

        public bool AltPressed {
            get { return alt; }
        }

        public bool ShiftPressed {
            get { return shift; }
        }

        public Keys KeyPressed {
            get { return key; }
        }

        public HotKey(bool ctrl, bool alt, bool shift, Keys key) {
            this.ctrl = ctrl;
            this.alt = alt;
            this.shift = shift;
            this.key = key;
        }
    }
}
