/*
 * Describes one SQL column for a property grid: name, data type, length and position. The Category
 * and Description attributes only change how the grid groups and explains each entry.
 */
using System.ComponentModel;

namespace PST_Migrator_for_MS_Process;

internal class SqlColumn
{
    [Category("Columns"), Description("Enter the name of the column.")]
    public string ColumnName { get; set; }

    [Category("Columns"), Description("Enter the data type for the column. Valid Entries are nvarchar, int, bigint")]
    public string DataType { get; set; }

    [Category("Columns"), Description("Enter the data type for the column. Valid Entries are nvarchar, int, bigint")]
    public string ColumnLength { get; set; }

    [Category("Columns"), Description("Enter index of the column.")]
    public int Index { get; set; }
}
