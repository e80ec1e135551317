/*
 * Pairs a PST file path with the text of its scan results; both start as "" and are plain
 * read/write properties.
 */
namespace PST_Migrator_for_MS_Process
{
    public class ScanPST
    {
        string pstPath = "";

        public string PstPath
        {
            get { return pstPath; }
            set { pstPath = value; }
        }

        string scanResults = "";

        public string ScanResults
        {
            get { return scanResults; }
            set { scanResults = value; }
        }
    }
}
