/*
 * Partial dialog form with a public grid; Dispose releases the designer-created component
 * container only on an explicit dispose, then lets the base form clean up.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PST_Migrator_for_MS_Process
{
    public partial class AddSQLColumn : Form
    {
        public DataGridView dataGridView1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
