/*
 * Describes one result-table column in the same form as the inventory column definition. It holds
 * a name, a SQL type name that defaults to nvarchar, a length kept as text that defaults to "0",
 * and a found flag that starts false.
 */
namespace PST_Migrator_for_MS_Process {
    public class PurviewResultColumn {
        public string ColumnName {
            get { return columnName; }
            set { columnName = value; }
        }
        public string ColumnClass {
            get { return columnClass; }
            set { columnClass = value; }
        }
        public string ColumnLength {
            get { return columnLength; }
            set { columnLength = value; }
        }
        public bool ColumnFound {
            get { return columnFound; }
            set { columnFound = value; }
        }
        private string columnName = "";
        private string columnClass = "nvarchar";
        private string columnLength = "0";
        private bool columnFound = false;
    }
}
