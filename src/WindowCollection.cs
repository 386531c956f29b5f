/*
 * Keeps a list of Window objects keyed by their integer Handle, with at most one entry per handle,
 * and re-sorts the list after each add or removal. Lookups by handle scan the list linearly.
 * Visibility can be switched on for every window, or off for every window not marked Shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LorneLin {
    public class WindowCollection : IEnumerable {
        private List<Window> windows;

        public bool ContainsWindow(int hWnd) {
            foreach (Window window in windows) {
                if (window.Handle == hWnd) {
                    return true;
                }
            }
            return false;
        }

        public void AddWindow(Window window) {
            // A window whose handle is already present is silently ignored, so duplicates never
            // enter the list.
            if (!this.ContainsWindow(window.Handle)) {
                this.windows.Add(window);
                this.windows.Sort();
            }
        }

        public void RemoveWindow(int hWnd) {
            if (this.ContainsWindow(hWnd)) {
                Window win = this[hWnd];
                this.windows.Remove(win);
                this.windows.Sort();
            }
        }

        public int Count {
            get { return this.windows.Count; }
        }

        public void Clear() {
            this.windows.Clear();
        }

        public void CloseWindow() { }

        /// <summary>
        /// Returns null when no window has the given handle, so callers must check before use.
        /// </summary>
        public Window this[int hWnd] {
            get {
                if (ContainsWindow(hWnd)) {
                    foreach (Window window in windows) {
                        if (window.Handle == hWnd) {
                            return window;
                        }
                    }
                }

                return null;
            }
        }

        public void ActivateWindows() {
            foreach (Window window in windows) {
                window.Visible = true;
            }
        }

        public void DeactivateWindows() {
            foreach (Window window in windows) {
                // Shared windows stay visible through deactivation.
                if (!window.Shared) {
                    window.Visible = false;
                }
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Enumerates the underlying list directly, so adding or removing windows inside a foreach
        /// over this collection makes the enumerator throw.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return this.windows.GetEnumerator();
        }

        #endregion

        public WindowCollection() {
            this.windows = new List<Window>(10);
        }
    }
}
