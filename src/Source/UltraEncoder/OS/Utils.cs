/*
 * Holds small application helpers: a major.minor version string, the executable's folder, and XML
 * load and save of Settings to Settings.config in that folder, plus an error message box. Load and
 * save both build the path from GetAppPath, so the file always sits next to the executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Reflection;

namespace UltraEncoder
{
    class Utils
    {
        /// <summary>
        /// Returns a short (major.minor) version number from the application
        /// </summary>
        /// <returns>version number in the format n.n</returns>
        public string GetShortVersionNo()
        {
            string[] ver;

            ver = Application.ProductVersion.Split('.');
            return ver[0] + "." + ver[1];
        }

        /// <summary>
        /// Returns the path of the current application
        /// </summary>
        /// <returns>file path the the .exe file</returns>
        public string GetAppPath()
        {
            // CodeBase is a URI string; LocalPath turns it into a file system path, and
            // GetDirectoryName drops the executable's name.
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
        }

        /// <summary>
        /// Takes the settings by ref because deserialization creates a new instance that replaces
        /// the caller's. If the file is absent, the passed object is kept and only the clamping
        /// below applies.
        /// </summary>
        public void LoadAppSettings(ref Settings AppSettings)
        {
            if (File.Exists(Path.Combine(GetAppPath(), "Settings.config")))
            {
                XmlSerializer ser;
                FileStream sreader;

                ser = new XmlSerializer(typeof(Settings));
                sreader = new FileStream(Path.Combine(GetAppPath(), "Settings.config"), FileMode.Open);

                AppSettings = (Settings)ser.Deserialize(sreader);
                AppSettings.Initialize();
                sreader.Close();
            }

            // Out-of-range values are replaced, so a ToRaceNo of 0 becomes 1000 and a ComPort of
            // -2 becomes 1.
            if (AppSettings.ComPort < 1)
            {
                AppSettings.ComPort = 1;
            }
            if (AppSettings.Region == null)
            {
                AppSettings.Region = "";
            }
            if (AppSettings.FromRaceNo < 1)
            {
                AppSettings.FromRaceNo = 1;
            }
            if (AppSettings.ToRaceNo < 1)
            {
                AppSettings.ToRaceNo = 1000;
            }
        }

        public void SaveAppSettings(Settings AppSettings)
        {
            XmlSerializer xmlser;
            TextWriter sr;

            xmlser = new XmlSerializer(typeof(Settings));
            // The false argument overwrites any existing file rather than appending to it.
            sr = new StreamWriter(Path.Combine(GetAppPath(), "Settings.config"), false);
            xmlser.Serialize(sr, AppSettings);
            sr.Close();
        }

        /// <summary>
        /// Displays a generic error message dialog
        /// </summary>
        /// <param name="s">message to be displayed</param>
        public void ErrorDlg(string s)
        {
            MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
