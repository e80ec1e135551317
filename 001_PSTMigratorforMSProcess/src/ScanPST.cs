/*
 * Pairs an archive file path with its scan result text.
 */
namespace PST_Migrator_for_MS_Process;

public class ScanPST
{
    public string PstPath { get; set; }
    public string ScanResults { get; set; }
}
