/*
 * NUnit tests that drive the settings, the New dialog and the main window through files in the
 * application folder: Settings.config, the chips.csv chip file and COM1.txt, whose first line the
 * reader takes as the tag in its field. SetUp deletes all three, so each test starts from default
 * settings and an empty field. A session test saves its settings, shows frmMain and calls
 * StartSession. It then writes tags with PutTag and runs the message loop with Pump, so that timer
 * ticks happen while the test waits for a condition.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
        private string sTagFile;

        [SetUp]
        public void SetUp()
        {
            this.sConfig = Path.Combine(utils.GetAppPath(), "Settings.config");
            this.sChipFile = Path.Combine(utils.GetAppPath(), "chips.csv");
            // File.Delete does not throw when the file is absent, so a first run needs no checks.
            File.Delete(this.sConfig);
            File.Delete(this.sChipFile);
            this.sTagFile = Path.Combine(utils.GetAppPath(), "COM1.txt");
            File.Delete(this.sTagFile);
        }

        /// <summary>
        /// The range 1 to 2 and delays of 10 ms keep sessions short. Every other field keeps the
        /// value a new Settings has.
        /// </summary>
        private Settings SessionSettings(bool encode)
        {
            Settings set = new Settings();
            set.Filename = this.sChipFile;
            set.EncodeChips = encode;
            set.FromRaceNo = 1;
            set.ToRaceNo = 2;
            set.TagReadDelay = 10;
            set.TagWriteDelay = 10;
            return set;
        }

        private frmMain StartSession(Settings set)
        {
            utils.SaveAppSettings(set);
            frmMain frm = new frmMain();
            // Show comes first because showing the form raises Load, which reads the saved
            // settings and starts any listener. StartSession uses those settings as loaded.
            frm.Show();
            frm.StartSession();
            return frm;
        }

        private void PutTag(string code)
        {
            // Rewrites the whole file, so exactly one tag is in the field.
            File.WriteAllText(this.sTagFile, code + "\n");
        }

        /// <summary>
        /// A refused connection returns false after a 100 ms pause, which keeps the Pump loop below
        /// from spinning.
        /// </summary>
        private bool TryConnect(TcpClient client, IPAddress address, int port)
        {
            try
            {
                client.Connect(address, port);
            }
            catch (SocketException)
            {
                System.Threading.Thread.Sleep(100);
            }
            return client.Connected;
        }

        /// <summary>
        /// DoEvents lets the form's timer fire on this thread. The loop stops when done() is true
        /// or the time is up. It never fails on its own; callers assert afterwards.
        /// </summary>
        private void Pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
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

            // Zeros are saved for ComPort, FromRaceNo and ToRaceNo, and the test expects them to
            // load back as the defaults 1, 1 and 1000. SocketPort and Filename are expected to
            // round-trip unchanged.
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
            // The dialog is expected to offer the lowest and highest race numbers in the file, 12
            // and 40.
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
            // The expected title is the short form of the assembly version 1.0.0.0.
            Assert.AreEqual("UltraEncoder v1.0", frm.Text);
            frm.Dispose();
        }

        [Test]
        public void SessionEncodesTagsWithRaceNumbersUntilFinished()
        {
            Settings set = this.SessionSettings(true);
            set.TagsPerRaceNo = 2;
            set.AddPrefix = true;
            set.Prefix = 1;
            set.PadLen = 4;
            set.PreventReEncoding = false;
            frmMain frm = this.StartSession(set);

            // Trace: the first two tags are written as race 1, giving 10001, and the next two as
            // race 2, giving 10002. After the fourth tag the race number becomes 3, past ToRaceNo
            // 2, so the session finishes.
            string[] tags = new string[] { "E2001", "E2002", "E2003", "E2004" };
            for (int i = 0; i < tags.Length; i++)
            {
                this.PutTag(tags[i]);
                // The lambda captures the loop variable, which is fine here because Pump runs
                // synchronously within the same iteration.
                this.Pump(() => frm.lstChips.Items.Count > i, 5000);
                Assert.AreEqual(i + 1, frm.lstChips.Items.Count);
                if (i == 0)
                {
                    // This only waits, letting several ticks read the rewritten 10001, which
                    // equals sLastCode and so must not add a line.
                    this.Pump(() => false, 200);
                    Assert.AreEqual(1, frm.lstChips.Items.Count, "a tag left on the reader is recorded once");
                }
            }

            Assert.AreEqual(new string[] { "1,10001", "1,10001", "2,10002", "2,10002" }, File.ReadAllLines(this.sChipFile));
            Assert.AreEqual("10002", File.ReadAllLines(this.sTagFile)[0]);
            Assert.AreEqual("Finished", frm.lblStatus.Text);
            frm.Dispose();
        }

        [Test]
        public void SessionPairsOrRefusesTags()
        {
            this.PutTag("E2001");
            frmMain frm = this.StartSession(this.SessionSettings(false));
            this.Pump(() => frm.lstChips.Items.Count > 0, 5000);
            frm.Dispose();
            Assert.AreEqual(new string[] { "1,E2001" }, File.ReadAllLines(this.sChipFile), "pairing keeps the tag's code");
            Assert.AreEqual("E2001", File.ReadAllLines(this.sTagFile)[0]);

            // SessionSettings leaves PreventReEncoding at its default. The refusal checked below
            // needs it to be on, since E2001 is now in the chip file.
            frm = this.StartSession(this.SessionSettings(true));
            this.Pump(() => frm.lblStatus.Text.Contains("already encoded"), 5000);
            // The status message repeats on every tick, so an extra wait shows that no later tick
            // records the tag.
            this.Pump(() => false, 100);
            Assert.AreEqual(0, frm.lstChips.Items.Count, "PreventReEncoding refuses a code already in the chip file");
            Assert.AreEqual("E2001", File.ReadAllLines(this.sTagFile)[0]);
            frm.Dispose();
        }

        [Test]
        public void SessionSendsRecordedChipsToSocketClient()
        {
            IPAddress address = Dns.Resolve(Dns.GetHostName()).AddressList[0];
            // Binding to port 0 lets the system choose a free port, which is then released so the
            // program's listener can bind it.
            TcpListener probe = new TcpListener(address, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Settings set = this.SessionSettings(false);
            set.WriteToSocket = true;
            set.SocketPort = port;
            set.ToRaceNo = 3;
            frmMain frm = this.StartSession(set);
            TcpClient client = new TcpClient();
            client.Connect(address, port);
            // The wait gives the listener time to accept the client before the first pair is sent.
            this.Pump(() => false, 200);
            this.PutTag("E2001");
            this.Pump(() => frm.lstChips.Items.Count > 0, 5000);

            client.ReceiveTimeout = 5000;
            byte[] buffer = new byte[64];
            // A single Read is expected to return the whole line.
            int count = client.GetStream().Read(buffer, 0, buffer.Length);
            Assert.AreEqual("1,E2001\r\n", System.Text.Encoding.ASCII.GetString(buffer, 0, count));

            // A second client connects and the first resets its connection: the second gets the next pair.
            TcpClient second = new TcpClient();
            second.Connect(address, port);
            this.Pump(() => false, 200);
            // A zero linger time followed by Close resets the connection rather than closing it
            // gracefully.
            client.Client.LingerState = new LingerOption(true, 0);
            client.Client.Close();
            this.Pump(() => false, 200);
            this.PutTag("E2002");
            this.Pump(() => frm.lstChips.Items.Count > 1, 5000);
            second.ReceiveTimeout = 5000;
            count = second.GetStream().Read(buffer, 0, buffer.Length);
            Assert.AreEqual("2,E2002\r\n", System.Text.Encoding.ASCII.GetString(buffer, 0, count));

            // With no client left, the pair is still recorded.
            second.Client.LingerState = new LingerOption(true, 0);
            second.Client.Close();
            this.Pump(() => false, 200);
            this.PutTag("E2003");
            // This is the third pair with ToRaceNo 3, so "Finished" shows that one tag per race
            // number is in effect.
            this.Pump(() => frm.lstChips.Items.Count > 2, 5000);
            Assert.AreEqual("Finished", frm.lblStatus.Text);
            frm.Dispose();

            // The test runner outlives an exception on a socket thread; the program itself must too.
            probe = new TcpListener(address, 0);
            probe.Start();
            set.SocketPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            utils.SaveAppSettings(set);
            // Runs the built program as a separate process under mono, with the saved settings
            // turning on socket output at the new port.
            Process app = Process.Start("mono", "\"" + Path.Combine(utils.GetAppPath(), "UltraEncoder.exe") + "\"");
            client = new TcpClient();
            // Retries the connection until the program accepts it or exits.
            this.Pump(() => this.TryConnect(client, address, set.SocketPort) || app.HasExited, 10000);
            client.Client.LingerState = new LingerOption(true, 0);
            client.Client.Close();
            // Exiting within one second after the reset counts as a failure; otherwise the process
            // is killed and the test passes.
            bool ended = app.WaitForExit(1000);
            if (!ended)
            {
                app.Kill();
            }
            Assert.IsFalse(ended, "a reset connection must not end the program");
        }
    }
}
