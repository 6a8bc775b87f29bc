/*
 * A serializable bag of application settings that Utils writes to and reads from Settings.config
 * as XML, with the file dialog and other callers reading and writing its properties. Each property
 * is a plain get/set over a private field, so the XML holds one element per public property.
 * Because deserialization builds the object through the parameterless constructor, the field
 * initializers below act as defaults for any element missing from the file. Fields without
 * initializers start at 0, null or false. Call Initialize after deserializing, and
 * Utils.LoadAppSettings then clamps further values.
 */
namespace UltraEncoder
{
    using System;

    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Defaults for the timing, power and beep values; they survive only when the config file
        /// lacks the matching element, since a present element overwrites them.
        /// </summary>
        private int iTagWriteDelay = 300;
        private int iTagReadDelay = 200;
        private int iPower = 2300;        
        private int iBeepFreq = 500;
        private int iBeepLength = 100;
        /// <summary>
        /// A default of 1 matches the dialog's rule: when encoding is switched off it forces this
        /// value back to 1 before saving.
        /// </summary>
        private int iTagsPerRaceNo = 1;
        /// <summary>
        /// Used as the PadLeft width for the race number in the dialog's sample. The dialog's
        /// control keeps it between 1 and 10, so a default of 1 adds no leading zeros.
        /// </summary>
        private int iPadLen = 1;
        /// <summary>
        /// These two flags start true, unlike the other bool fields, which start false because they
        /// have no initializer.
        /// </summary>
        private bool bPreventReEncoding = true;
        private bool bVerifyWrite = true;
        private int iSocketPort = 23;
        private int iKeyASCII = 13;
        /// <remarks/>
        public int SocketChipFormat
        {
            get { return this.iSocketChipFormat; }
            set { this.iSocketChipFormat = value; }
        }

        /// <remarks/>
        public int KeyChipFormat
        {
            get { return this.iKeyChipFormat; }
            set { this.iKeyChipFormat = value; }
        }

        /// <remarks/>
        public int KeyASCII
        {
            get { return this.iKeyASCII; }
            set { this.iKeyASCII = value; }
        }

        /// <remarks/>
        public int SocketPort
        {
            get { return this.iSocketPort; }
            set { this.iSocketPort = value; }
        }

         /// <remarks/>
        public bool WriteToSocket
        {
          get { return this.bWriteToSocket; }
          set { this.bWriteToSocket = value; }
        }

        public bool BackgroundMode
        {
          get { return this.bBackgroundMode; }
          set { this.bBackgroundMode = value; }
        }
  
        public bool KeyEmu
        {
          get { return this.bKeyEmu; }
          set { this.bKeyEmu = value; }
        }

        public bool PreventReEncoding
        {
          get { return this.bPreventReEncoding; }
          set { this.bPreventReEncoding = value; }
        }

        public bool VerifyWrite
        {
          get { return this.bVerifyWrite; }
          set { this.bVerifyWrite = value; }
        }
  

        /// <remarks/>
        public bool AddPrefix
        {
            get { return this.bAddPrefix; }
            set { this.bAddPrefix = value; }
        }

        /// <remarks/>
        public int Prefix
        {
            get { return this.iPrefix; }
            set { this.iPrefix = value; }
        }

        /// <remarks/>
        public int PadLen
        {
            get { return this.iPadLen; }
            set { this.iPadLen = value; }
        }

        /// <summary>
        /// Run right after deserialization, because a file without a ComPort element leaves
        /// iComPort at 0. That 0 becomes 1 here; negative values are left for LoadAppSettings to
        /// clamp.
        /// </summary>
        public void Initialize()
        {
            if (this.iComPort == 0) { this.iComPort = 1; }
        }

        /// <remarks/>
        public int TagsPerRaceNo
        {
            get { return this.iTagsPerRaceNo; }
            set { this.iTagsPerRaceNo = value; }
        }

        /// <remarks/>
        public bool EncodeChips
        {
            get { return this.bEncodeChips; }
            set { this.bEncodeChips = value; }
        }

        /// <remarks/>
        public int BeepFreq
        {
            get { return this.iBeepFreq; }
            set { this.iBeepFreq = value; }
        }

        /// <remarks/>
        public int BeepLength
        {
            get { return this.iBeepLength; }
            set { this.iBeepLength = value; }
        }

        /// <remarks/>
        public int TagWriteDelay
        {
            get { return this.iTagWriteDelay; }
            set { this.iTagWriteDelay = value; }
        }

        /// <remarks/>
        public int TagReadDelay
        {
            get { return this.iTagReadDelay; }
            set { this.iTagReadDelay = value; }
        }

        /// <remarks/>
        public int Power
        {
            get { return this.iPower; }
            set { this.iPower = value; }
        }

        /// <remarks/>
        public int FromRaceNo
        {
            get { return this.iFromRaceNo; }
            set { this.iFromRaceNo = value; }
        }

        /// <remarks/>
        public int ToRaceNo
        {
            get { return this.iToRaceNo; }
            set { this.iToRaceNo = value; }
        }

        /// <remarks/>
        public int ComPort
        {
            get
            {
                return this.iComPort;
            }
            set
            {
                this.iComPort = value;
            }
        }

        /// <remarks/>
        public string Region
        {
            get
            {
                return this.sRegion;
            }
            set
            {
                this.sRegion = value;
            }
        }

        /// <remarks/>
        public string Filename
        {
            get
            {
                return this.sFilename;
            }
            set
            {
                this.sFilename = value;
            }
        }

        /// <summary>
        /// Declared without initializers, so a fresh instance has ComPort 0, null Region and
        /// Filename, and race numbers 0. LoadAppSettings raises the race numbers to 1 and 1000 and
        /// turns a null Region into an empty string.
        /// </summary>
        private int iComPort;

        private string sRegion;

        private string sFilename;

        private int iFromRaceNo;

        private int iToRaceNo;

        private bool bEncodeChips;

        private bool bAddPrefix;

        /// <summary>
        /// Holds the prefix as an integer, parsed from the dialog's text box, so typed text such as
        /// "007" is stored and later shown as 7.
        /// </summary>
        private int iPrefix;

        private bool bWriteToSocket;
        private bool bBackgroundMode;
        private bool bKeyEmu;

        /// <summary>
        /// These chip-format values have no initializer, so they are 0 until set or loaded.
        /// </summary>
        private int iSocketChipFormat;
        private int iKeyChipFormat;
    }
}
