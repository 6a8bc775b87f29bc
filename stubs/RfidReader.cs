// Stand-in for the RFID reader/writer on the serial port, which is a device that is not here.
// The tags in its field are the lines of COM<n>.txt beside UltraEncoder.exe: the first line is
// the tag that is read, and writing a tag replaces that line with the new code.
using System.IO;

namespace UltraEncoder
{
    public class RfidReader
    {
        private string sTagFile;

        public void Open(int comPort, string region, int power)
        {
            this.sTagFile = Path.Combine(new Utils().GetAppPath(), "COM" + comPort.ToString() + ".txt");
        }

        public string ReadTag()
        {
            if (!File.Exists(this.sTagFile))
            {
                return null;
            }
            string[] lines = File.ReadAllLines(this.sTagFile);
            if (lines.Length == 0 || lines[0].Trim() == "")
            {
                return null;
            }
            return lines[0].Trim();
        }

        public void WriteTag(string code)
        {
            string[] lines = File.ReadAllLines(this.sTagFile);
            lines[0] = code;
            File.WriteAllLines(this.sTagFile, lines);
        }

        public void Close()
        {
            this.sTagFile = null;
        }
    }
}
