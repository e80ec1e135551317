namespace PST_Migrator_for_MS_Process
{
    partial class Form1
    {
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.richTextBox3 = new System.Windows.Forms.RichTextBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.SetupTables = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button4 = new System.Windows.Forms.Button();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.textBox7 = new System.Windows.Forms.TextBox();
            this.button11 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.button12 = new System.Windows.Forms.Button();
            this.richTextBox4 = new System.Windows.Forms.RichTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox9 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.button14 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.button16 = new System.Windows.Forms.Button();
            this.button13 = new System.Windows.Forms.Button();
            this.richTextBox5 = new System.Windows.Forms.RichTextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker3 = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.SuspendLayout();
            // tabControl1
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage7);
            // tabPage6
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Text = "Welcome";
            this.tabPage6.Controls.Add(this.richTextBox3);
            // richTextBox3
            this.richTextBox3.Name = "richTextBox3";
            this.richTextBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            // tabPage4
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Text = "Settings";
            this.tabPage4.Controls.Add(this.tableLayoutPanel2);
            // tableLayoutPanel2
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Controls.Add(this.propertyGrid1);
            this.tableLayoutPanel2.Controls.Add(this.SetupTables);
            this.tableLayoutPanel2.Controls.Add(this.button1);
            this.tableLayoutPanel2.Controls.Add(this.button2);
            // propertyGrid1
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            // SetupTables
            this.SetupTables.Name = "SetupTables";
            this.SetupTables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SetupTables.Text = "Setup tables";
            this.SetupTables.Click += new System.EventHandler(this.SetupTables_Click);
            // button1
            this.button1.Name = "button1";
            this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1.Text = "Add SQL Column";
            this.button1.Click += new System.EventHandler(this.Button1_Click);
            // button2
            this.button2.Name = "button2";
            this.button2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button2.Text = "Import search paths";
            this.button2.Click += new System.EventHandler(this.Button2_Click);
            // tabPage1
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "Inventory";
            this.tabPage1.Controls.Add(this.tableLayoutPanel1);
            // tableLayoutPanel1
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Controls.Add(this.label1);
            this.tableLayoutPanel1.Controls.Add(this.textBox1);
            this.tableLayoutPanel1.Controls.Add(this.button3);
            this.tableLayoutPanel1.Controls.Add(this.richTextBox1);
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            // label1
            this.label1.Name = "label1";
            this.label1.Text = "Inventory SQL";
            this.label1.AutoSize = true;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // textBox1
            this.textBox1.Name = "textBox1";
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Multiline = true;
            this.textBox1.Height = 80;
            // button3
            this.button3.Name = "button3";
            this.button3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button3.Text = "Run Inventory";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // richTextBox1
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            // tabPage2
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "Process PSTs";
            this.tabPage2.Controls.Add(this.tableLayoutPanel3);
            // tableLayoutPanel3
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Controls.Add(this.label2);
            this.tableLayoutPanel3.Controls.Add(this.textBox2);
            this.tableLayoutPanel3.Controls.Add(this.button4);
            this.tableLayoutPanel3.Controls.Add(this.richTextBox2);
            // label2
            this.label2.Name = "label2";
            this.label2.Text = "Process PSTs SQL";
            this.label2.AutoSize = true;
            // textBox2
            this.textBox2.Name = "textBox2";
            this.textBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox2.Multiline = true;
            this.textBox2.Height = 80;
            // button4
            this.button4.Name = "button4";
            this.button4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button4.Text = "Process PSTs";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // richTextBox2
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            // tabPage3
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "Import";
            this.tabPage3.Controls.Add(this.tableLayoutPanel4);
            // tableLayoutPanel4
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.Controls.Add(this.label3);
            this.tableLayoutPanel4.Controls.Add(this.textBox7);
            this.tableLayoutPanel4.Controls.Add(this.button11);
            this.tableLayoutPanel4.Controls.Add(this.button8);
            this.tableLayoutPanel4.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel4_Paint);
            // label3
            this.label3.Name = "label3";
            this.label3.Text = "Results file";
            this.label3.AutoSize = true;
            // textBox7
            this.textBox7.Name = "textBox7";
            this.textBox7.Dock = System.Windows.Forms.DockStyle.Fill;
            // button11
            this.button11.Name = "button11";
            this.button11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button11.Text = "Choose results file";
            this.button11.Click += new System.EventHandler(this.button11_Click);
            // button8
            this.button8.Name = "button8";
            this.button8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button8.Text = "Import results";
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // tabPage5
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Text = "Removal";
            this.tabPage5.Controls.Add(this.tableLayoutPanel9);
            // tableLayoutPanel9
            this.tableLayoutPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel9.ColumnCount = 1;
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.Controls.Add(this.label4);
            this.tableLayoutPanel9.Controls.Add(this.textBox8);
            this.tableLayoutPanel9.Controls.Add(this.button12);
            this.tableLayoutPanel9.Controls.Add(this.richTextBox4);
            // label4
            this.label4.Name = "label4";
            this.label4.Text = "Removal SQL";
            this.label4.AutoSize = true;
            // textBox8
            this.textBox8.Name = "textBox8";
            this.textBox8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox8.Multiline = true;
            this.textBox8.Height = 80;
            // button12
            this.button12.Name = "button12";
            this.button12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button12.Text = "Remove Processed PSTs";
            this.button12.Click += new System.EventHandler(this.button12_Click);
            // richTextBox4
            this.richTextBox4.Name = "richTextBox4";
            this.richTextBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            // tabPage7
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Text = "Reports";
            this.tabPage7.Controls.Add(this.tableLayoutPanel10);
            // tableLayoutPanel10
            this.tableLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel10.ColumnCount = 1;
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            this.tableLayoutPanel10.Controls.Add(this.label5);
            this.tableLayoutPanel10.Controls.Add(this.textBox9);
            this.tableLayoutPanel10.Controls.Add(this.textBox4);
            this.tableLayoutPanel10.Controls.Add(this.button14);
            this.tableLayoutPanel10.Controls.Add(this.button15);
            this.tableLayoutPanel10.Controls.Add(this.button16);
            this.tableLayoutPanel10.Controls.Add(this.button13);
            this.tableLayoutPanel10.Controls.Add(this.richTextBox5);
            this.tableLayoutPanel10.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel10_Paint);
            // label5
            this.label5.Name = "label5";
            this.label5.Text = "Report SQL";
            this.label5.AutoSize = true;
            this.label5.Click += new System.EventHandler(this.label5_Click);
            // textBox9
            this.textBox9.Name = "textBox9";
            this.textBox9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox9.Multiline = true;
            this.textBox9.Height = 80;
            // textBox4
            this.textBox4.Name = "textBox4";
            this.textBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            // button14
            this.button14.Name = "button14";
            this.button14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button14.Text = "Report file";
            this.button14.Click += new System.EventHandler(this.button14_Click_1);
            // button15
            this.button15.Name = "button15";
            this.button15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button15.Text = "Save report SQL";
            this.button15.Click += new System.EventHandler(this.button15_Click);
            // button16
            this.button16.Name = "button16";
            this.button16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button16.Text = "Load report SQL";
            this.button16.Click += new System.EventHandler(this.button16_Click);
            // button13
            this.button13.Name = "button13";
            this.button13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button13.Text = "Create Report";
            this.button13.Click += new System.EventHandler(this.button13_Click);
            // richTextBox5
            this.richTextBox5.Name = "richTextBox5";
            this.richTextBox5.Dock = System.Windows.Forms.DockStyle.Fill;
            // openFileDialog1
            this.openFileDialog1.FileName = "openFileDialog1";
            // fileSystemWatcher1
            this.fileSystemWatcher1.EnableRaisingEvents = false;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // backgroundWorker1
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            // backgroundWorker2
            this.backgroundWorker2.WorkerReportsProgress = true;
            this.backgroundWorker2.WorkerSupportsCancellation = true;
            // backgroundWorker3
            this.backgroundWorker3.WorkerReportsProgress = true;
            this.backgroundWorker3.WorkerSupportsCancellation = true;
            // Form1
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.tabControl1);
            this.Name = "Form1";
            this.Text = "PST Migrator for MS Process";
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
