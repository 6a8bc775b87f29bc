/*
 * Shows a dialog where the user picks a data file, a race number range and tag encoding options.
 * On load it reads the saved settings into the controls, and if the saved file exists it replaces
 * the range with the first and last numbers found in that file. OK checks the inputs, copies them
 * into the same Settings instance and saves it. Settings not shown in this dialog therefore keep
 * their loaded values. Setting DialogResult then closes the modal form, and the public controls
 * let the caller read the choices.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using UltraEncoder;

namespace UltraEncoder
{
    public class frmFile : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Button btnBrowse;
        private Label label2;
        private Label label3;
        private Button btnOK;
        private OpenFileDialog openFileDialog;
        public TextBox edtFilename;
        public NumericUpDown edtFromNo;
        public NumericUpDown edtToNo;
        private Label label4;
        private Button button1;
        private CheckBox cbEncode;
        private GroupBox groupBox1;
        public NumericUpDown edtTagsPer;
        private Label label5;
        private TextBox edtPrefix;
        public NumericUpDown edtCodeLen;
        private Label lblPadLen;
        private Label label7;
        private CheckBox cbAddPrefix;
        private Label lblSample;
        private Utils utils = new Utils();
        /// <summary>
        /// Replaced in frmFile_Load by the instance read from disk, so this default object is only
        /// used when no config file exists.
        /// </summary>
        private Settings set = new Settings();

        public frmFile()
        {
            InitializeComponent();
        }

        private void btnOK_Click(System.Object sender, System.EventArgs e)
        {
            // Uses the non-short-circuit | operator, so all three comparisons run; for example
            // From 50 with To 20 is rejected with the range error.
            if ((this.edtFromNo.Value < 1) | (this.edtToNo.Value < 1) | (this.edtToNo.Value < this.edtFromNo.Value))
            {
                utils.ErrorDlg("The race number range is invalid");
                return;
            }

            if ((this.edtFilename.Text.Trim() == ""))
            {
                utils.ErrorDlg("No filename has been specified.");
                return;
            }

            int tmpInt;
            // The prefix is checked even when "Add a prefix" is unchecked, so an empty or
            // non-numeric box blocks OK in either state.
            if ((int.TryParse(this.edtPrefix.Text, out tmpInt) == false))
            {
                utils.ErrorDlg("The prefix value must be numeric.");
                return;
            }

            // Without encoding, more than one tag per race number is reset to 1 before it is
            // stored.
            if (this.cbEncode.Checked == false & Convert.ToInt32(this.edtTagsPer.Value) > 1)
            {
                this.edtTagsPer.Value = 1;
            }

            set.FromRaceNo = Convert.ToInt32(this.edtFromNo.Value);
            set.ToRaceNo = Convert.ToInt32(this.edtToNo.Value);
            set.Filename = this.edtFilename.Text;
            set.EncodeChips = this.cbEncode.Checked;
            set.TagsPerRaceNo = Convert.ToInt32(this.edtTagsPer.Value);
            set.AddPrefix = this.cbAddPrefix.Checked;
            set.Prefix = Convert.ToInt32(this.edtPrefix.Text);
            set.PadLen = Convert.ToInt32(this.edtCodeLen.Value);

            utils.SaveAppSettings(set);

            this.DialogResult = DialogResult.OK;
        }

        private void btnBrowse_Click(System.Object sender, System.EventArgs e)
        {
            if ((this.openFileDialog.ShowDialog() == DialogResult.OK))
            {
                if (this.GetFileRange(openFileDialog.FileName))
                {
                    this.edtFilename.Text = this.openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Returns false only when reading fails, so Browse keeps the old filename. Each line is
        /// split on commas, and the first field must be an integer. The first row sets From and the
        /// last row sets To; for lines starting 5, 6 and 12 that gives 5 to 12. A bad field, or a
        /// value outside a control's Minimum and Maximum, throws and shows the error. Rows read
        /// before the failure may already have set From. A file that does not exist returns true,
        /// so a new file name can be chosen.
        /// </summary>
        private bool GetFileRange(string aFilename)
        {

            if ((File.Exists(aFilename)))
            {

                try
                {

                    StreamReader sr = File.OpenText(aFilename);

                    int rows = 0;
                    int lastno = 0;
                    string line;
                    string[] fields;

                    while ((!((line = sr.ReadLine()) == null)))
                    {
                        fields = line.Split(new char[] { ',' });
                        if ((rows == 0))
                        {
                            this.edtFromNo.Value = Convert.ToInt32(fields[0]);
                        }
                        rows++;
                        lastno = Convert.ToInt32(fields[0]);
                    }

                    // An empty file reads no rows, so To keeps its earlier value.
                    if ((rows > 0))
                    {
                        this.edtToNo.Value = lastno;
                    }

                    sr.Close();
                    return true;

                }
                catch
                {
                    utils.ErrorDlg(("The file " + ("\r\n "
                                    + (aFilename + " \r\ncontains data in an invalid format."))));
                    return false;
                }

            }
            else
            {
                return true;
            }


        }

        /// <summary>
        /// The order matters here. Each CheckedChanged handler is called directly, because
        /// assigning Checked raises the event only when the value changes. The prefix handler must
        /// run after the encode handler, since it depends on cbAddPrefix.Enabled, which the encode
        /// handler sets. The file range read last overrides the From and To values taken from
        /// settings.
        /// </summary>
        private void frmFile_Load(object sender, System.EventArgs e)
        {
            utils.LoadAppSettings(ref set);
            this.edtFromNo.Value = set.FromRaceNo;
            this.edtToNo.Value = set.ToRaceNo;
            this.cbEncode.Checked = set.EncodeChips;
            cbEncode_CheckedChanged(null, e);
            this.edtTagsPer.Value = set.TagsPerRaceNo;
            this.cbAddPrefix.Checked = set.AddPrefix;
            this.edtPrefix.Text = set.Prefix.ToString();
            this.edtCodeLen.Value = set.PadLen;
            cbAddPrefix_CheckedChanged(null, null);

            if (File.Exists(set.Filename))
            {
                try
                {
                    this.GetFileRange(set.Filename);
                    this.edtFilename.Text = set.Filename;
                }
                catch (Exception)
                {
                    this.edtFilename.Text = "";
                }
            }
        }

        /// <summary>
        /// Enables or disables every encoding-related control together with the "Encode tags"
        /// checkbox.
        /// </summary>
        private void cbEncode_CheckedChanged(object sender, System.EventArgs e)
        {
            this.label5.Enabled = cbEncode.Checked;
            this.edtTagsPer.Enabled = cbEncode.Checked;
            this.cbAddPrefix.Enabled = cbEncode.Checked;
            this.edtPrefix.Enabled = cbEncode.Checked;
            this.label7.Enabled = cbEncode.Checked;
            this.lblPadLen.Enabled = cbEncode.Checked;
            this.lblSample.Enabled = cbEncode.Checked;
            this.edtCodeLen.Enabled = cbEncode.Checked;
        }

        private void cbAddPrefix_CheckedChanged(object sender, System.EventArgs e)
        {
            // A prefix control is enabled only when its checkbox is both checked and enabled, so
            // turning encoding off also disables the prefix controls.
            this.edtPrefix.Enabled = cbAddPrefix.Checked & cbAddPrefix.Enabled;
            this.label7.Enabled = cbAddPrefix.Checked & cbAddPrefix.Enabled;
            this.lblPadLen.Enabled = cbAddPrefix.Checked & cbAddPrefix.Enabled;
            this.lblSample.Enabled = cbAddPrefix.Checked & cbAddPrefix.Enabled;
            this.edtCodeLen.Enabled = cbAddPrefix.Checked & cbAddPrefix.Enabled;
        }

        private void edtPrefix_TextChanged(object sender, System.EventArgs e)
        {
            char padchr = '0';

            // Builds the sample from the prefix text followed by "1", left-padded with '0' to the
            // code length; a prefix of 12 with length 4 shows "Sample: 120001".
            this.lblSample.Text = "Sample: " + this.edtPrefix.Text + "1".PadLeft(Convert.ToInt32(this.edtCodeLen.Text), padchr);
        }

        private void edtCodeLen_ValueChanged(object sender, System.EventArgs e)
        {
            char padchr = '0';

            this.lblSample.Text = "Sample: " + this.edtPrefix.Text + "1".PadLeft(Convert.ToInt32(this.edtCodeLen.Value), padchr);
        }

        private void edtCodeLen_KeyPress(object sender, KeyPressEventArgs e)
        {


        }

        /// <summary>
        /// Rebuilds the sample after a key is released in the code length box, the same way as
        /// edtCodeLen_ValueChanged.
        /// </summary>
        private void edtCodeLen_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.edtCodeLen.Value > 10)
            {
                this.lblSample.Text = "Code length too big";
                return;
            }

            this.lblSample.Text = "Sample: " + this.edtPrefix.Text + "1".PadLeft(Convert.ToInt32(this.edtCodeLen.Value), '0');
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the dialog. The From box allows up to 100,000,000, while To allows up to
        /// 10,000,000. The file dialog does not require an existing file, and the Cancel button
        /// closes the form with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.edtFilename = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.edtFromNo = new System.Windows.Forms.NumericUpDown();
            this.edtToNo = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.label4 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.cbEncode = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblSample = new System.Windows.Forms.Label();
            this.edtCodeLen = new System.Windows.Forms.NumericUpDown();
            this.lblPadLen = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.cbAddPrefix = new System.Windows.Forms.CheckBox();
            this.edtPrefix = new System.Windows.Forms.TextBox();
            this.edtTagsPer = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.edtFromNo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtToNo)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtCodeLen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtTagsPer)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Filename";
            // 
            // edtFilename
            // 
            this.edtFilename.Location = new System.Drawing.Point(65, 12);
            this.edtFilename.Name = "edtFilename";
            this.edtFilename.Size = new System.Drawing.Size(330, 20);
            this.edtFilename.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(65, 38);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "Browse ...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "From race number";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(236, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "To race number";
            // 
            // edtFromNo
            // 
            this.edtFromNo.Location = new System.Drawing.Point(107, 80);
            this.edtFromNo.Maximum = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
            this.edtFromNo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtFromNo.Name = "edtFromNo";
            this.edtFromNo.Size = new System.Drawing.Size(70, 20);
            this.edtFromNo.TabIndex = 2;
            this.edtFromNo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // edtToNo
            // 
            this.edtToNo.Location = new System.Drawing.Point(324, 80);
            this.edtToNo.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.edtToNo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtToNo.Name = "edtToNo";
            this.edtToNo.Size = new System.Drawing.Size(70, 20);
            this.edtToNo.TabIndex = 3;
            this.edtToNo.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(239, 283);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.CheckFileExists = false;
            this.openFileDialog.Filter = "Text files|*.txt|CSV files|*.csv|All files|*.*";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(237, 82);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "To race number";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(320, 283);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // cbEncode
            // 
            this.cbEncode.AutoSize = true;
            this.cbEncode.Location = new System.Drawing.Point(6, 0);
            this.cbEncode.Name = "cbEncode";
            this.cbEncode.Size = new System.Drawing.Size(86, 17);
            this.cbEncode.TabIndex = 4;
            this.cbEncode.Text = "Encode tags";
            this.cbEncode.UseVisualStyleBackColor = true;
            this.cbEncode.CheckedChanged += new System.EventHandler(this.cbEncode_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblSample);
            this.groupBox1.Controls.Add(this.edtCodeLen);
            this.groupBox1.Controls.Add(this.lblPadLen);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.cbAddPrefix);
            this.groupBox1.Controls.Add(this.edtPrefix);
            this.groupBox1.Controls.Add(this.edtTagsPer);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cbEncode);
            this.groupBox1.Location = new System.Drawing.Point(12, 111);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(382, 156);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            // 
            // lblSample
            // 
            this.lblSample.AutoSize = true;
            this.lblSample.Location = new System.Drawing.Point(211, 105);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(45, 13);
            this.lblSample.TabIndex = 26;
            this.lblSample.Text = "Sample:";
            // 
            // edtCodeLen
            // 
            this.edtCodeLen.Location = new System.Drawing.Point(119, 124);
            this.edtCodeLen.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.edtCodeLen.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtCodeLen.Name = "edtCodeLen";
            this.edtCodeLen.Size = new System.Drawing.Size(70, 20);
            this.edtCodeLen.TabIndex = 8;
            this.edtCodeLen.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtCodeLen.ValueChanged += new System.EventHandler(this.edtCodeLen_ValueChanged);
            this.edtCodeLen.KeyUp += new System.Windows.Forms.KeyEventHandler(this.edtCodeLen_KeyUp);
            this.edtCodeLen.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edtCodeLen_KeyPress);
            // 
            // lblPadLen
            // 
            this.lblPadLen.AutoSize = true;
            this.lblPadLen.Location = new System.Drawing.Point(48, 126);
            this.lblPadLen.Name = "lblPadLen";
            this.lblPadLen.Size = new System.Drawing.Size(64, 13);
            this.lblPadLen.TabIndex = 24;
            this.lblPadLen.Text = "Code length";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(79, 102);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(33, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "Prefix";
            // 
            // cbAddPrefix
            // 
            this.cbAddPrefix.AutoSize = true;
            this.cbAddPrefix.Location = new System.Drawing.Point(31, 75);
            this.cbAddPrefix.Name = "cbAddPrefix";
            this.cbAddPrefix.Size = new System.Drawing.Size(82, 17);
            this.cbAddPrefix.TabIndex = 6;
            this.cbAddPrefix.Text = "Add a prefix";
            this.cbAddPrefix.UseVisualStyleBackColor = true;
            this.cbAddPrefix.CheckedChanged += new System.EventHandler(this.cbAddPrefix_CheckedChanged);
            // 
            // edtPrefix
            // 
            this.edtPrefix.Location = new System.Drawing.Point(119, 99);
            this.edtPrefix.Name = "edtPrefix";
            this.edtPrefix.Size = new System.Drawing.Size(71, 20);
            this.edtPrefix.TabIndex = 7;
            this.edtPrefix.TextChanged += new System.EventHandler(this.edtPrefix_TextChanged);
            // 
            // edtTagsPer
            // 
            this.edtTagsPer.Location = new System.Drawing.Point(145, 31);
            this.edtTagsPer.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.edtTagsPer.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtTagsPer.Name = "edtTagsPer";
            this.edtTagsPer.Size = new System.Drawing.Size(70, 20);
            this.edtTagsPer.TabIndex = 5;
            this.edtTagsPer.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(28, 34);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(111, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "Tags per race number";
            // 
            // frmFile
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(408, 316);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.edtToNo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.edtFromNo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.edtFilename);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmFile";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "New File";
            this.Load += new System.EventHandler(this.frmFile_Load);
            ((System.ComponentModel.ISupportInitialize)(this.edtFromNo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtToNo)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtCodeLen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtTagsPer)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
