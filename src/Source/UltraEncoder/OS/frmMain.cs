/*
 * Runs an encoding session by polling the reader on a timer, then writing the current race number
 * to each new tag or keeping the tag's own code, and recording the result. Load reads the settings
 * and starts the socket listener when socket output is on. File > New shows the dialog; on OK it
 * reloads the settings and calls StartSession, which opens the reader, resets the counters and
 * enables the timer. Each recorded pair goes to the chip file, the list, the socket listener and a
 * beep. After TagsPerRaceNo tags the race number advances, and once it passes ToRaceNo the timer
 * stops and the reader closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using UltraEncoder;

namespace UltraEncoder
{
    public class frmMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private PictureBox pictureBox1;
        private Label lblRaceNo;
        public Label lblStatus;
        public ListBox lstChips;
        private Timer tmrRead;
        private RfidReader reader = new RfidReader();
        private AsynchronousSocketListener listener = new AsynchronousSocketListener();
        private int iRaceNo;
        /// <summary>
        /// Tags recorded against the current race number; RecordChip resets it to 0 whenever it
        /// reaches TagsPerRaceNo.
        /// </summary>
        private int iTagCount;
        /// <summary>
        /// The code last recorded, or null at session start so the first tag is always taken. After
        /// encoding it holds the written code, so a tag left in the field, which now reads back as
        /// that code, is skipped on later ticks.
        /// </summary>
        private string sLastCode;
        private Utils utils = new Utils();
        private Settings set = new Settings();

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, System.EventArgs e)
        {
            this.Text = "UltraEncoder v" + utils.GetShortVersionNo();
            // Settings must be loaded before the listener starts, because the port comes from
            // them.
            utils.LoadAppSettings(ref set);
            if (set.WriteToSocket)
            {
                this.listener.StartListening(set.SocketPort);
            }
        }

        private void newToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            frmFile frm = new frmFile();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // The dialog saves the new range and file, and StartSession uses only the
                // in-memory settings, so they are read again here.
                utils.LoadAppSettings(ref set);
                this.StartSession();
            }
            frm.Dispose();
        }

        internal void StartSession()
        {
            this.reader.Open(set.ComPort, set.Region, set.Power);
            this.iRaceNo = set.FromRaceNo;
            this.iTagCount = 0;
            this.sLastCode = null;
            this.lblRaceNo.Text = this.iRaceNo.ToString();
            this.lblStatus.Text = "Waiting for a tag";
            // This is a Windows Forms timer, so ticks run on the UI thread, and every reader call,
            // sleep and file access below blocks the window.
            this.tmrRead.Interval = set.TagReadDelay;
            this.tmrRead.Enabled = true;
        }

        private void tmrRead_Tick(object sender, System.EventArgs e)
        {
            string tag = this.reader.ReadTag();
            if (tag == null || tag == this.sLastCode)
            {
                return;
            }

            string code = tag;
            if (set.EncodeChips)
            {
                // The check uses the tag's code as read, matched against the second field of each
                // chip-file line.
                if (set.PreventReEncoding && this.IsInChipFile(tag))
                {
                    this.lblStatus.Text = "Tag " + tag + " is already encoded";
                    return;
                }

                code = this.iRaceNo.ToString();
                if (set.AddPrefix)
                {
                    // Example: race 1 with Prefix 1 and PadLen 4 gives "1" + "0001" = "10001".
                    code = set.Prefix.ToString() + code.PadLeft(set.PadLen, '0');
                }
                this.reader.WriteTag(code);
                System.Threading.Thread.Sleep(set.TagWriteDelay);
                // On a failed check nothing is recorded and sLastCode is unchanged, so the same
                // tag is tried again on the next tick.
                if (set.VerifyWrite && this.reader.ReadTag() != code)
                {
                    this.lblStatus.Text = "Writing tag " + tag + " failed";
                    return;
                }
            }
            this.RecordChip(code);
        }

        /// <summary>
        /// Rereads the whole chip file on every call; a missing file or lines without a comma count
        /// as no match.
        /// </summary>
        private bool IsInChipFile(string code)
        {
            if (File.Exists(set.Filename))
            {
                foreach (string line in File.ReadAllLines(set.Filename))
                {
                    string[] fields = line.Split(new char[] { ',' });
                    if (fields.Length > 1 && fields[1] == code)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void RecordChip(string code)
        {
            string s = this.iRaceNo.ToString() + "," + code;
            File.AppendAllText(set.Filename, s + Environment.NewLine);
            this.lstChips.Items.Add(s);
            // Socket lines always end in CR LF, while the file uses the platform's newline.
            this.listener.SendText(s + "\r\n");
            this.sLastCode = code;
            this.lblStatus.Text = "Recorded " + s;
            Console.Beep(set.BeepFreq, set.BeepLength);

            // With TagsPerRaceNo 2, tags one and two get race 1, tag three moves to race 2.
            this.iTagCount++;
            if (this.iTagCount >= set.TagsPerRaceNo)
            {
                this.iRaceNo++;
                this.iTagCount = 0;
            }
            this.lblRaceNo.Text = this.iRaceNo.ToString();
            // Checked after the increment, so with range 1 to 2 and 2 tags per race the session
            // ends on the fourth tag, when the race number becomes 3.
            if (this.iRaceNo > set.ToRaceNo)
            {
                this.tmrRead.Enabled = false;
                this.reader.Close();
                this.lblStatus.Text = "Finished";
            }
        }

        private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblRaceNo = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lstChips = new System.Windows.Forms.ListBox();
            this.tmrRead = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(408, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Text = "New ...";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::UltraEncoder.Properties.Resources.RFID_new_small;
            this.pictureBox1.Location = new System.Drawing.Point(12, 36);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // lblRaceNo
            // 
            this.lblRaceNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
            this.lblRaceNo.Location = new System.Drawing.Point(90, 50);
            this.lblRaceNo.Name = "lblRaceNo";
            this.lblRaceNo.Size = new System.Drawing.Size(300, 36);
            this.lblRaceNo.TabIndex = 3;
            this.lblRaceNo.Text = "-";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 110);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(384, 13);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Use File > New ... to start";
            // 
            // lstChips
            // 
            this.lstChips.Location = new System.Drawing.Point(12, 130);
            this.lstChips.Name = "lstChips";
            this.lstChips.Size = new System.Drawing.Size(384, 174);
            this.lstChips.TabIndex = 5;
            // 
            // tmrRead
            // 
            this.tmrRead.Tick += new System.EventHandler(this.tmrRead_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 316);
            this.Controls.Add(this.lstChips);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblRaceNo);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "UltraEncoder";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
