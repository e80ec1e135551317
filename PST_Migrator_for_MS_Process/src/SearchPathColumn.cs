/*
 * Describes one column tied to search paths: its name, a SQL type class ("nvarchar" by default), a
 * length kept as text ("0" by default) and a flag for whether the column was found. None of the
 * properties checks its input.
 */
namespace PST_Migrator_for_MS_Process
{
    public class SearchPathColumn
    {
        string columnName = "";

        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; }
        }
        string columnClass = "nvarchar";

        public string ColumnClass
        {
            get { return columnClass; }
            set { columnClass = value; }
        }
        string columnLength = "0";

        public string ColumnLength
        {
            get { return columnLength; }
            set { columnLength = value; }
        }
        bool columnFound = false;

        public bool ColumnFound
        {
            get { return columnFound; }
            set { columnFound = value; }
        }

    }
}
