/*
 * Tracks one path to search and whether that search has finished. The completion time stays
 * DateTime.MinValue until set, so MinValue means no completion time was recorded.
 */
using System;

namespace PST_Migrator_for_MS_Process
{
    public class SearchPath
    {
        string path = "";

        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        bool searchCompleted = false;

        public bool SearchCompleted
        {
            get { return searchCompleted; }
            set { searchCompleted = value; }
        }

        DateTime searchCompletedTimeStamp = DateTime.MinValue;

        public DateTime SearchCompletedTimeStamp
        {
            get { return searchCompletedTimeStamp; }
            set { searchCompletedTimeStamp = value; }
        }

    }
}
