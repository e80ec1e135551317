/*
 * Adds two extension helpers: one filters a directory's top-level files by extension, and the
 * other drops trailing items after first copying the whole sequence into a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PST_Migrator_for_MS_Process {
    public static class Extensions {
        /// <summary>
        /// The match uses array Contains against FileInfo.Extension, so it is case-sensitive and
        /// needs the leading dot: ".pst" matches "a.pst", but "pst" and ".PST" do not.
        /// </summary>
        public static IEnumerable<FileInfo> GetFilesByExtensions(this DirectoryInfo dir, params string[] extensions) {
            if (extensions == null)
                throw new ArgumentNullException("extensions");
            IEnumerable<FileInfo> files = dir.EnumerateFiles();
            return files.Where(f => extensions.Contains(f.Extension));
        }

        // Enumerable.SkipLast is not in net48.
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, int count) {
            List<T> items = source.ToList();
            // If count is larger than the list, Take gets a negative number and yields nothing.
            return items.Take(items.Count - count);
        }
    }
}
