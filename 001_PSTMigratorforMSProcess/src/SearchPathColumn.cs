/*
 * Plain record of a search-path table column's name, class, length and found flag.
 */
namespace PST_Migrator_for_MS_Process;

public class SearchPathColumn
{
    public string ColumnName { get; set; }
    public string ColumnClass { get; set; }
    public string ColumnLength { get; set; }
    public bool ColumnFound { get; set; }
}
