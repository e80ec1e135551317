/*
 * Extension method that filters a directory's own files, without entering subfolders, by a list of
 * extensions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PST_Migrator_for_MS_Process;

public static class Extensions
{
    public static IEnumerable<FileInfo> GetFilesByExtensions(
        this DirectoryInfo dir, params string[] extensions)
    {
        IEnumerable<FileInfo> files = dir.EnumerateFiles();
        // Dots are stripped and case is ignored, so "pst" matches a.PST while ".pst" matches
        // nothing.
        return files.Where(f => extensions.Contains(
            f.Extension.Replace(".", String.Empty),
            StringComparer.OrdinalIgnoreCase));
    }
}
