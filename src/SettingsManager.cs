/*
 * Saves a list of desktops and a set of static preference flags to an XML file beside the
 * executable, and applies them again at start-up. The constructor links the instance to its
 * DesktopManager and, if LoadConfigFile is set, reads only the preferences and records whether the
 * file lists any desktops. ExecuteSettings reads the same file again, creates or updates each
 * listed desktop, and then reads the preferences a second time. SaveSettings writes the manager's
 * desktops and the current flags in the element order that the readers index by position. The
 * preferences are static, so every instance shares the same values.
 */
namespace LorneLin
{
    /// <summary>
    /// This class is created to Load & Save the settings for
    /// Desktops and other options
    /// </summary>
    ///

    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Drawing;
    using System.Globalization;

    public class SettingsManager
    {
        /// <summary>
        /// The manager whose desktops ExecuteSettings creates and updates and SaveSettings
        /// enumerates; it is set once in the constructor, and neither method checks it for null.
        /// </summary>
        DesktopManager desk_manager;

        /// <summary>
        /// if the config file is loaded and desktops are created
        /// </summary>

        internal bool hasdeclaredDesktops = false;

        /// <summary>
        /// Executes the Load Now Setting
        /// </summary>
        internal void ExecuteSettings() {


            // LoadSettings may already have set LoadConfigFile from the file during construction,
            // so a file that turns it off also stops its own desktops from being applied.
            if (!LoadConfigFile)
                return;

            // Only config.xml in the executable's directory is read, whatever name was given to
            // SaveSettings(string); a missing file leaves every desktop and flag as it is.
            string filepath = Path.GetDirectoryName(Application.ExecutablePath) + "\\config.xml";

            if (!File.Exists(filepath))
            {
                return;
            }

            try
            {
                XmlDocument xdoc = new XmlDocument();
                // With no resolver set, the document does not fetch external DTDs or entities
                // while parsing.
                xdoc.XmlResolver = null;
                // The reader is closed also when the file is not well-formed XML.
                using (StreamReader sreader = new StreamReader(filepath))
                    xdoc.LoadXml(sreader.ReadToEnd());
                XmlElement xelement = xdoc.DocumentElement;

                //Load the Desktops
                foreach (XmlNode xdesk in xelement.ChildNodes[0].ChildNodes)
                {

                    // The parts of a desktop are read by position, in the order SaveSettings
                    // writes them: Name, Wallpaper, WallpaperStyle, BackgroundColor, then the
                    // optional HotKey. Reordering these elements changes the meaning, and a
                    // desktop with fewer than four children throws into the catch below.
                    string deskname = xdesk.ChildNodes[0].InnerText;
                    string wallpaper = xdesk.ChildNodes[1].InnerText;
                    string wallpaperstyle = xdesk.ChildNodes[2].InnerText;
                    string bkcolor = xdesk.ChildNodes[3].InnerText;
                    // XmlNodeList returns null for an index past its end, so a desktop saved
                    // without a HotKey element gives null here instead of throwing.
                    XmlNode xhotkey = xdesk.ChildNodes[4];

                    // A name that already exists reuses that desktop and overwrites its settings,
                    // so a name listed twice ends with the values of its later entry.
                    if (!desk_manager.ContainsDesktop(deskname))
                        desk_manager.CreateDesktop(deskname, false);

                    Desktop desk = desk_manager[deskname];

                    if (xhotkey != null)
                    {
                        // The attributes hold bool.ToString output such as "True", which
                        // bool.Parse accepts; a missing attribute or any other text throws and
                        // ends loading through the catch.
                        bool ctrl = bool.Parse(xhotkey.Attributes["Ctrl"].Value);
                        bool alt = bool.Parse(xhotkey.Attributes["Alt"].Value);
                        bool shift = bool.Parse(xhotkey.Attributes["Shift"].Value);
                        string keycode = xhotkey.Attributes["KeyCode"].Value;

                        Keys key= Keys.None;

                        if (keycode.Length == 1)
                        {
                            // A one-character key code is taken as its character code, so "A"
                            // becomes 65, which is Keys.A. Longer names not listed below are
                            // parsed as Keys names; an unknown one leaves Keys.None.
                            key = (Keys)(byte)keycode[0];
                        }
                        else
                        {
                            // Names from Keys.ToString for other keys, such as "D5" for the 5 key,
                            // are longer than one character and reach the default branch, where
                            // Enum.TryParse turns "D5" back into Keys.D5.
                            switch (keycode)
                            {
                                case "F1": key = Keys.F1; break;
                                case "F2": key = Keys.F2; break;
                                case "F3": key = Keys.F3; break;
                                case "F4": key = Keys.F4; break;
                                case "F5": key = Keys.F5; break;
                                case "F6": key = Keys.F6; break;
                                case "F7": key = Keys.F7; break;
                                case "F8": key = Keys.F8; break;
                                case "F9": key = Keys.F9; break;
                                case "F10": key = Keys.F10; break;
                                case "F11": key = Keys.F11; break;
                                case "F12": key = Keys.F12; break;
                                case "Delete": key = Keys.Delete; break;
                                case "End": key = Keys.End; break;
                                case "Home": key = Keys.Home; break;
                                case "Insert": key = Keys.Insert; break;
                                case "PageUp": key = Keys.PageUp; break;
                                case "PageDown": key = Keys.PageDown; break;
                                case "NumPad0": key = Keys.NumPad0; break;
                                case "NumPad1": key = Keys.NumPad1; break;
                                case "NumPad2": key = Keys.NumPad2; break;
                                case "NumPad3": key = Keys.NumPad3; break;
                                case "NumPad4": key = Keys.NumPad4; break;
                                case "NumPad5": key = Keys.NumPad5; break;
                                case "NumPad6": key = Keys.NumPad6; break;
                                case "NumPad7": key = Keys.NumPad7; break;
                                case "NumPad8": key = Keys.NumPad8; break;
                                case "NumPad9": key = Keys.NumPad9; break;
                                default: Enum.TryParse(keycode, out key); break;
                            }
                        }

                        // The hotkey is replaced only when the element exists, so an existing
                        // desktop without one in the file keeps its current hotkey.
                        desk.HotKey = new HotKey(ctrl, alt, shift, key);
                    }

                    desk.WallPaper = wallpaper;

                    // Text other than these three names leaves the desktop's style unchanged;
                    // SaveSettings writes the enum's ToString, so the case names must match its
                    // member names.
                    switch (wallpaperstyle)
                    {
                        case "Center": desk.WallPaperStyle = WallPaperStyle.Center; break;
                        case "Tile": desk.WallPaperStyle = WallPaperStyle.Tile; break;
                        case "Stretch": desk.WallPaperStyle = WallPaperStyle.Stretch; break;
                    }

                    // Reads back the value written from Color.Name: a colour's name, or its ARGB
                    // value in hex when it has no name.
                    desk.BackColor =  Color.FromName(bkcolor);
                    int argb;
                    // For example, "ff112233" is not a known colour after FromName. It parses as
                    // hex into the int -15654349, the bits of 0xFF112233, and FromArgb gives alpha
                    // 255, red 0x11, green 0x22 and blue 0x33.
                    if (!desk.BackColor.IsKnownColor && int.TryParse(bkcolor, NumberStyles.HexNumber, null, out argb))
                        desk.BackColor = Color.FromArgb(argb);

                    // Count is read after this desktop may have been created, so SetActive runs
                    // only while the manager holds exactly one desktop, as it does after the first
                    // desktop is added to an empty manager.
                    if (desk_manager.Count == 1)
                        desk.SetActive();
                }

                //Load the Preferences
                XmlNode xprefs = xelement.LastChild;

                // Preferences are matched by element name, so their order does not matter and
                // unknown names are skipped. Each value is the text of the element's first child
                // node, so an empty element gives a null node, throws, and leaves the remaining
                // preferences unread.
                foreach (XmlNode xpref in xprefs.ChildNodes)
                {

                    switch (xpref.Name)
                    {
                        case "LoadAtStartUp":
                        { LoadAtStartUp = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        // Setting LoadConfigFile here affects only later calls, because the
                        // desktops of this file have already been applied.
                        case "LoadConfigFile":
                        { LoadConfigFile = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        case "AllowRestoreWindows":
                        { AllowRestoreWindows = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        case "LoadDesktopsScreenShot":
                        { LoadDesktopsScreenShot = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        case "LoadDWindowsScreenShot":
                        { LoadDWindowsScreenShot = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        case "ShowDesksImagesinMultiView":
                        { ShowDesksImagesinMultiView = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                        case "UpdateThemesLocalMachine":
                        { UpdateThemesLocalMachine = bool.Parse( xpref.ChildNodes[0].InnerText); } break;

                        case "defaultMviewBackColor":
                        {
                            // int.Parse reads the signed decimal that SaveSettings writes, and
                            // FromArgb rebuilds the colour from it.
                            defaultMviewBackColor = Color.FromArgb(int.Parse(xpref.ChildNodes[0].InnerText));
                        } break;


                    }
                }

           }
           catch (Exception ex)
           {
               // Any failure, including a malformed file or a missing part, is shown in a message
               // box and stops reading. Desktops and flags applied before the failure keep their
               // new values.
               MessageBox.Show("Unable to load config file... Error Message was: "+ex.Message);
           }
       }

       /// <summary>
       /// Loads the Config file 
       /// </summary>
       private void LoadSettings()
       {

           // Called only from the constructor, so the flags read here are the ones that
           // ExecuteSettings later checks.
           string filepath = Path.GetDirectoryName(Application.ExecutablePath) + "\\config.xml";

           if (!File.Exists(filepath))
           {
               return;
           }

           try
           {
               XmlDocument xdoc = new XmlDocument();
               xdoc.XmlResolver = null;
               using (StreamReader sreader = new StreamReader(filepath))
                   xdoc.LoadXml(sreader.ReadToEnd());
               // Desktops count as declared only when the root has separate first and last
               // children and the first holds at least one desktop. An empty Desktops element, or
               // a root whose only child is Preferences, leaves hasdeclaredDesktops false.
               XmlElement xelement = xdoc.DocumentElement;

               //Load the Desktops
               if (xelement.FirstChild != xelement.LastChild && xelement.FirstChild.ChildNodes.Count > 0 )
                   hasdeclaredDesktops = true;

               //Load the Preferences
               XmlNode xprefs = xelement.LastChild;

               // This is the same loop as in ExecuteSettings, so the same flags are read twice
               // when both methods run.
               foreach (XmlNode xpref in xprefs.ChildNodes)
               {

                   switch (xpref.Name)
                   {
                       case "LoadAtStartUp":
                       { LoadAtStartUp = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "LoadConfigFile":
                       { LoadConfigFile = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "AllowRestoreWindows":
                       { AllowRestoreWindows = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "LoadDesktopsScreenShot":
                       { LoadDesktopsScreenShot = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "LoadDWindowsScreenShot":
                       { LoadDWindowsScreenShot = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "ShowDesksImagesinMultiView":
                       { ShowDesksImagesinMultiView = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "UpdateThemesLocalMachine":
                       { UpdateThemesLocalMachine = bool.Parse(xpref.ChildNodes[0].InnerText); } break;

                       case "defaultMviewBackColor":
                       {
                           defaultMviewBackColor = Color.FromArgb(int.Parse(xpref.ChildNodes[0].InnerText));
                       } break;


                   }
               }

               // With LoadConfigFile off, ExecuteSettings creates no desktop, so "Desk 0" is kept.
               hasdeclaredDesktops = hasdeclaredDesktops && LoadConfigFile;
           }
           catch (Exception ex)
           {
               // If reading fails after the desktop check, hasdeclaredDesktops keeps the value set
               // before the failure, because the AND with LoadConfigFile above is skipped.
               MessageBox.Show("Unable to load config file... Error Message was: " + ex.Message);
           }

       }

       /// <summary>
       /// Saves the Current Settings
       /// </summary>
       public void SaveSettings()
        {
            // The name is resolved against the executable's directory, which is where both loaders
            // look for config.xml.
            SaveSettings("config.xml");
        }

       /// <summary>
       /// Saves the Current Setting on a file
       /// </summary>
       /// <param name="path"></param>
       public void SaveSettings(string path)
       {

           // The given name is appended to the executable's directory, so "backup.xml" is written
           // next to config.xml but is never read by the loaders.
           path = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + path;
           // FileMode.Create replaces an existing file, so the previous settings are truncated
           // once the stream opens, even if writing then fails.
           FileStream fs = new FileStream(path, FileMode.Create);
           // Writing errors are not caught here, unlike in the loaders; they reach the caller
           // after the finally block has closed the stream.
           try
           {
           XmlWriterSettings writerSettings = new XmlWriterSettings();
           // With the declaration omitted, WriteStartDocument writes no <?xml ...?> line.
           writerSettings.OmitXmlDeclaration = true;

           XmlWriter writer = XmlWriter.Create(fs, writerSettings);
           writer.WriteStartDocument();
           writer.WriteStartElement("ConfigRoot");

               // Desktops must stay the root's first child, because ExecuteSettings reads
               // ChildNodes[0] for them and counts an empty one as no declared desktops.
               writer.WriteStartElement("Desktops");

                   foreach (Desktop desk in desk_manager)
                   {
                       // The child elements follow the fixed order that ExecuteSettings reads by
                       // index, and HotKey, when written, must stay fifth.
                       writer.WriteStartElement("Desktop");
                           writer.WriteStartElement("Name");
                               writer.WriteString(desk.Name);
                           writer.WriteEndElement();

                           writer.WriteStartElement("Wallpaper");
                               writer.WriteString(desk.WallPaper);
                           writer.WriteEndElement();

                           writer.WriteStartElement("WallpaperStyle");
                               writer.WriteString(desk.WallPaperStyle.ToString());
                           writer.WriteEndElement();

                           writer.WriteStartElement("BackgroundColor");
                               // Color.Name gives the colour's name, or its ARGB value in hex
                               // when it has none; the loader reads both.
                               writer.WriteString(desk.BackColor.Name);
                           writer.WriteEndElement();

                           // A desktop without a hotkey gets no HotKey element, which the loader
                           // sees as a null fifth child.
                           if (desk.HotKey != null)
                           {
                               writer.WriteStartElement("HotKey");

                               // Each attribute is closed by the next WriteStartAttribute or, for
                               // KeyCode, by WriteEndElement, so no WriteEndAttribute calls are
                               // needed.
                               writer.WriteStartAttribute("Ctrl");
                               writer.WriteString(desk.HotKey.CtrlPressed.ToString());

                               writer.WriteStartAttribute("Alt");
                               writer.WriteString(desk.HotKey.AltPressed.ToString());

                               writer.WriteStartAttribute("Shift");
                               writer.WriteString(desk.HotKey.ShiftPressed.ToString());

                               writer.WriteStartAttribute("KeyCode");
                               // Keys.ToString gives names such as "A", "F5" or "D5", which the
                               // loader maps back by the one-character rule, by its switch, or by
                               // Enum.TryParse.
                               writer.WriteString(desk.HotKey.KeyPressed.ToString());

                               writer.WriteEndElement();
                           }
                       writer.WriteEndElement();
                   }
               writer.WriteEndElement();


               // Preferences are written last so that this element is the root's LastChild, where
               // both loaders look for it.
               writer.WriteStartElement("Preferences");

                   writer.WriteStartElement("LoadAtStartUp");
                   writer.WriteString(LoadAtStartUp.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("LoadConfigFile");
                           writer.WriteString(LoadConfigFile.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("AllowRestoreWindows");
                           writer.WriteString(AllowRestoreWindows.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("LoadDesktopsScreenShot");
                           writer.WriteString(LoadDesktopsScreenShot.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("LoadDWindowsScreenShot");
                           writer.WriteString(LoadDWindowsScreenShot.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("ShowDesksImagesinMultiView");
                           writer.WriteString(ShowDesksImagesinMultiView.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("UpdateThemesLocalMachine");
                           writer.WriteString(UpdateThemesLocalMachine.ToString());
                       writer.WriteEndElement();

                       writer.WriteStartElement("defaultMviewBackColor");
                       // This writes the signed decimal ARGB value, for example "-16777216" for
                       // Color.Black, which is 0xFF000000.
                       writer.WriteString(defaultMviewBackColor.ToArgb().ToString());
                       writer.WriteEndElement();
               writer.WriteEndElement();

           writer.WriteEndDocument();
           writer.Flush();
           writer.Close();
           }
           finally
           {
               // The stream is closed after the writer so that buffered output reaches the file
               // first, and also when writing fails, so that the file is not left open.
               fs.Close();
           }

       }


        /// <summary>
        /// Called when a new instance is needed
        /// </summary>
        /// <param name="desk_manager"></param>
        public SettingsManager(DesktopManager desk_manager)
        {
            // ExecuteSettings and SaveSettings both use this manager without a null check, so it
            // has to be set before either of them runs.
            this.desk_manager = desk_manager;
            // This points the manager's settings_manager field back at this instance, so a second
            // SettingsManager created for the same manager replaces that link.
            this.desk_manager.settings_manager = this;
            // This reads the static LoadConfigFile, whose value may come from an earlier load by
            // any instance and not only from its initialiser.
            if (LoadConfigFile)
                LoadSettings();
        }
        
        /// <summary>
        /// These are the defaults kept when config.xml is missing or lacks an element; both loaders
        /// overwrite each one from the matching Preferences element.
        /// </summary>
        internal static bool LoadAtStartUp = true;
        /// <summary>
        /// This flag gates both the constructor's LoadSettings call and ExecuteSettings. Once the
        /// file sets it false, neither method reads the file until other code sets it back to true.
        /// </summary>
        internal static bool LoadConfigFile = true;
        internal static bool AllowRestoreWindows = true;
        internal static bool LoadDesktopsScreenShot = true;
        internal static bool LoadDWindowsScreenShot = true;
        internal static bool ShowDesksImagesinMultiView = true;
        internal static bool UpdateThemesLocalMachine = true;
        /// <summary>
        /// This colour is saved and loaded through ToArgb, so a named colour comes back as an
        /// unnamed one with the same ARGB value.
        /// </summary>
        internal static Color defaultMviewBackColor = Color.Black;
    }

}
