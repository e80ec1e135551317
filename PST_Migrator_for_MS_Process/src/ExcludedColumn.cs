/*
 * Plain data holder for a column's name, class, length and found flag.
 */
namespace PST_Migrator_for_MS_Process;

internal class ExcludedColumn
{
    public string ColumnName { get; set; }
    public string ColumnClass { get; set; }
    public string ColumnLength { get; set; }
    public bool ColumnFound { get; set; }
}
