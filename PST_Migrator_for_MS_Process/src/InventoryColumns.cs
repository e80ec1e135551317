/*
 * Describes one required column: its name, a SQL type name that defaults to nvarchar, and a length
 * that defaults to "0". The length is held as a string, so values such as "1024" and "MAX" both
 * fit. A found flag starts false.
 */
namespace PST_Migrator_for_MS_Process {
    public class InventoryColumns {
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
