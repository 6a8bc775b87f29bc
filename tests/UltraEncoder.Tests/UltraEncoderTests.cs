using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using UltraEncoder;

namespace UltraEncoder.Tests
{
    [TestFixture]
    public class UltraEncoderTests
    {
        private Utils utils = new Utils();
        private string sConfig;
        private string sChipFile;

        [SetUp]
        public void SetUp()
        {
            this.sConfig = Path.Combine(utils.GetAppPath(), "Settings.config");
            this.sChipFile = Path.Combine(utils.GetAppPath(), "chips.csv");
            File.Delete(this.sConfig);
            File.Delete(this.sChipFile);
        }

        [Test]
        public void SettingsAreSavedAndReadBackWithDefaults()
        {
            Settings set = new Settings();
            utils.LoadAppSettings(ref set);
            Assert.AreEqual(1, set.ComPort);
            Assert.AreEqual("", set.Region);
            Assert.AreEqual(1, set.FromRaceNo);
            Assert.AreEqual(1000, set.ToRaceNo);
            Assert.AreEqual(200, set.TagReadDelay);

            set.ComPort = 0;
            set.FromRaceNo = 0;
            set.ToRaceNo = 0;
            set.SocketPort = 5001;
            set.Filename = this.sChipFile;
            utils.SaveAppSettings(set);

            Settings loaded = new Settings();
            utils.LoadAppSettings(ref loaded);
            Assert.AreEqual(1, loaded.ComPort);
            Assert.AreEqual(1, loaded.FromRaceNo);
            Assert.AreEqual(1000, loaded.ToRaceNo);
            Assert.AreEqual(5001, loaded.SocketPort);
            Assert.AreEqual(this.sChipFile, loaded.Filename);
        }

        [Test]
        public void NewFileDialogReadsRangeAndSavesOnOK()
        {
            File.WriteAllText(this.sChipFile, "12,A1\n13,A2\n40,A3\n");
            Settings set = new Settings();
            set.Filename = this.sChipFile;
            utils.SaveAppSettings(set);

            frmFile frm = new frmFile();
            frm.Show();
            Assert.AreEqual(12, frm.edtFromNo.Value);
            Assert.AreEqual(40, frm.edtToNo.Value);
            frm.edtToNo.Value = 50;
            frm.AcceptButton.PerformClick();
            Assert.AreEqual(DialogResult.OK, frm.DialogResult);
            frm.Dispose();

            Settings loaded = new Settings();
            utils.LoadAppSettings(ref loaded);
            Assert.AreEqual(12, loaded.FromRaceNo);
            Assert.AreEqual(50, loaded.ToRaceNo);
            Assert.AreEqual(this.sChipFile, loaded.Filename);
        }

        [Test]
        public void MainWindowShowsVersionInTitle()
        {
            frmMain frm = new frmMain();
            frm.Show();
            Assert.AreEqual("UltraEncoder v1.0", frm.Text);
            frm.Dispose();
        }
    }
}
