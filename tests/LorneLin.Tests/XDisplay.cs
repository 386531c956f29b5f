using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorneLin.Tests {
    /// <summary>
    /// Base of the tests: xlogo windows of other processes on the X display, config.xml where
    /// the program looks for it, and xdotool for the mouse and keyboard.
    /// </summary>
    public abstract class XDisplay : IDisposable {
        private static int xlogoCount = 0;
        private List<Process> xlogos = new List<Process>();

        protected static readonly string ConfigPath =
            Path.GetDirectoryName(Application.ExecutablePath) + "\\config.xml";

        protected XDisplay() {
            File.Delete(ConfigPath);
            SettingsManager.AllowRestoreWindows = true;
            SettingsManager.LoadConfigFile = true;
        }

        /// <summary>
        /// Opens an xlogo window without a border and returns its handle once it is mapped.
        /// </summary>
        protected int StartXlogo(string geometry) {
            string title = "xlogo-" + (++xlogoCount);
            xlogos.Add(Process.Start("xlogo", "-bw 0 -geometry " + geometry + " -title " + title));
            return int.Parse(Run("search --sync --onlyvisible --name ^" + title + "$").Split('\n')[0]);
        }

        /// <summary>
        /// A DesktopManager made as the program's start makes it.
        /// </summary>
        protected DesktopManager NewManager() {
            typeof(DesktopManager).GetField("prepared", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            DesktopManager desk_manager = new DesktopManager(null);
            desk_manager.settings_manager.ExecuteSettings();
            desk_manager.MiniPreviewForm = new MiniPreviewForm(desk_manager);
            return desk_manager;
        }

        /// <summary>
        /// Runs xdotool while the forms handle their events, and a while after.
        /// </summary>
        protected static string Run(string xdotool) {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", xdotool);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
            for (int i = 0; i < 30 || !process.HasExited; i++) {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return output.Result;
        }

        protected static bool Mapped(int hWnd) {
            return User32.IsWindowVisible(hWnd);
        }

        public void Dispose() {
            foreach (Process xlogo in xlogos) {
                xlogo.Kill();
                xlogo.WaitForExit();
            }
            File.Delete(ConfigPath);
        }
    }
}
