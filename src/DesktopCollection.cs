/*
 * Keeps a manager's desktops in a list in the order they were added, and finds one by name with a
 * linear scan over each desktop's current Name. Enumeration and the integer indexer both follow
 * that list order.
 */
using System.Collections;
using System.Collections.Generic;

namespace LorneLin {
    /// <summary>
    /// The desktops of a DesktopManager, found by their current name.
    /// </summary>
    public class DesktopCollection : IEnumerable {
        private List<Desktop> desktops;

        public bool ContainsDesktop(string deskName) {
            return this[deskName] != null;
        }

        public void AddDesktop(Desktop desktop) {
            this.desktops.Add(desktop);
        }

        /// <summary>
        /// Takes the desktop and its TreeNode out; closing it shows its windows again and lets
        /// them go.
        /// </summary>
        public void RemoveDesktop(string deskName, bool close) {
            // deskName must name a held desktop: otherwise the lookup gives null and reading its
            // TreeNode throws.
            Desktop desktop = this[deskName];
            this.desktops.Remove(desktop);
            desktop.TreeNode.Remove();

            if (close) {
                // Done before Clear, so the windows are shown while the collection still lists
                // them.
                desktop.Windows.ActivateWindows();
                desktop.Windows.Clear();
            }
        }

        public int Count {
            get { return this.desktops.Count; }
        }

        public Desktop this[string deskName] {
            get {
                // With duplicate names, the first desktop added wins.
                foreach (Desktop desktop in desktops) {
                    if (desktop.Name == deskName) {
                        return desktop;
                    }
                }
                return null;
            }
        }

        public Desktop this[int index] {
            get { return this.desktops[index]; }
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator() {
            return this.desktops.GetEnumerator();
        }

        #endregion

        public DesktopCollection() {
            this.desktops = new List<Desktop>();
        }
    }
}
