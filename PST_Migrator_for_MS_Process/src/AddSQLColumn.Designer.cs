namespace PST_Migrator_for_MS_Process
{
    partial class AddSQLColumn
    {
        private System.ComponentModel.IContainer components = null;

        public AddSQLColumn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // dataGridView1
            this.dataGridView1.Columns.Add("ColumnName", "Column Name");
            this.dataGridView1.Columns.Add("DataType", "Data Type");
            this.dataGridView1.Columns.Add("ColumnLength", "Column Length");
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            // AddSQLColumn
            this.ClientSize = new System.Drawing.Size(500, 300);
            this.Controls.Add(this.dataGridView1);
            this.Name = "AddSQLColumn";
            this.Text = "Add SQL Column";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
