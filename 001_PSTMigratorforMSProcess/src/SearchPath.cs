/*
 * Records a folder to search for archives, and whether and when that search finished.
 */
using System;

namespace PST_Migrator_for_MS_Process;

public class SearchPath
{
    public string Path { get; set; }

    // ReSharper disable once InconsistentNaming
    public bool SearchCompleted { get; set; }
    // ReSharper disable once InconsistentNaming
    public DateTime SearchCompletedTimeStamp { get; set; }
}
