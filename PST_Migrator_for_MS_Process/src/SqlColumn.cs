/*
 * Describes one SQL table column, with its name, data type, length and index, carrying Category
 * and Description attributes for property-grid editing.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace PST_Migrator_for_MS_Process
{
    class SqlColumn
    {
        #region SQL Columns
        [Category("Columns")]
        [Description("Enter the name of the column.")]
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }
        string columnName = "";

        [Category("Columns")]
        [Description("Enter the data type for the column. Valid Entries are nvarchar, int, bigint")]
        public string DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
        string dataType = "nvarchar";

        [Category("Columns")]
        [Description("Enter the data type for the column. Valid Entries are nvarchar, int, bigint")]
        public string ColumnLength
        {
            get { return columnLength; }
            set { columnLength = value; }
        }
        /// <summary>
        /// Kept as text with a default of "1024". Nothing ties it to DataType, so it is stored even
        /// when the type is int or bigint.
        /// </summary>
        string columnLength = "1024";

        [Category("Columns")]
        [Description("Enter index of the column.")]
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        /// <summary>
        /// Starts at 0, and nothing here keeps indexes unique across columns.
        /// </summary>
        int index = 0;

        #endregion SQL Columns

    }
}
