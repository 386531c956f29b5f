using System.Drawing;

namespace LorneLin.Properties {
    /// <summary>
    /// The program's images, embedded from the Properties folder.
    /// </summary>
    internal static class Resources {
        /// <summary>
        /// Default desktop image, a blank placeholder.
        /// </summary>
        internal static Bitmap DeskX5 {
            get { return new Bitmap(typeof(Resources), "DeskX5.png"); }
        }
    }
}
