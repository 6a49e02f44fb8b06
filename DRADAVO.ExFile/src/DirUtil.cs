/*
 * Static helpers that list files and folders by wildcard patterns and attribute flags, and delete
 * old files and empty folders. Listing reads one level, drops entries whose name matches no
 * pattern or that carry any excluded attribute, then recurses when asked. Every pattern goes
 * through FilePatternsMatch and FilePatternMatch. The delete helpers use the framework's own
 * search pattern instead, and they ignore errors on single entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;


namespace DRADAVO.ExFile
{
    public static class DirUtil
    {
        /// <summary>
        /// Files or folders carrying any one of these flags are skipped by the overloads without an
        /// explicit mask, so read-only and hidden files are left out too.
        /// </summary>
        public const FileAttributes StandardExcludedAttributes = FileAttributes.ReadOnly |
                                                                 FileAttributes.Hidden |
                                                                 FileAttributes.System |
                                                                 FileAttributes.Device |
                                                                 FileAttributes.Temporary |
                                                                 FileAttributes.SparseFile |
                                                                 FileAttributes.ReparsePoint |
                                                                 FileAttributes.Offline |
                                                                 FileAttributes.Encrypted;

        #region " GetDirectories functions "

        public static DirectoryInfo[] GetDirectories(DirectoryInfo dirInfo, string[] patterns, bool subDirectories, FileAttributes excludeAttributes)
        {
            // Only one level is read here; deeper levels come from the recursive call below.
            List<DirectoryInfo> result = new List<DirectoryInfo>(dirInfo.GetDirectories("*.*", SearchOption.TopDirectoryOnly));
            result.RemoveAll(di =>
            {
                if (!FilePatternsMatch(patterns, di.Name))
                    return true;
                if ((di.Attributes & excludeAttributes) != 0)
                    return true;
                return false;
            });

            if (subDirectories)
            {
                // Recursion covers only folders that passed the filter, so a folder whose name
                // matches no pattern hides its whole subtree. ToArray takes a snapshot because
                // AddRange grows the list while it is being walked, which a foreach over the list
                // itself would not allow.
                foreach (DirectoryInfo di in result.ToArray())
                    result.AddRange(GetDirectories(di, patterns, subDirectories, excludeAttributes));
            }

            return result.ToArray();
        }

        #endregion

        #region " GetFiles functions "

        public static FileInfo[] GetFiles(DirectoryInfo dirInfo, string[] patterns, bool subDirectories, FileAttributes excludeAttributes)
        {
            List<FileInfo> result = new List<FileInfo>(dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly));
            result.RemoveAll(fi =>
            {
                if (!FilePatternsMatch(patterns, fi.Name))
                    return true;
                if ((fi.Attributes & excludeAttributes) != 0)
                    return true;
                return false;
            });

            if (subDirectories)
            {
                // Unlike GetDirectories, subfolders are entered whatever their name, since
                // patterns apply to file names only; only folders with an excluded attribute are
                // skipped, along with everything they contain.
                foreach (DirectoryInfo di in dirInfo.GetDirectories("*.*", SearchOption.TopDirectoryOnly))
                {
                    if ((di.Attributes & excludeAttributes) == 0)
                        result.AddRange(GetFiles(di, patterns, subDirectories, excludeAttributes));
                }
            }

            return result.ToArray();
        }

        public static FileInfo[] GetFiles(DirectoryInfo dirInfo, string[] patterns, bool subDirectories)
        {
            return GetFiles(dirInfo, patterns, subDirectories, StandardExcludedAttributes);
        }

        public static FileInfo[] GetFiles(string path, string[] patterns, bool subDirectories)
        {
            return GetFiles(new DirectoryInfo(path), patterns, subDirectories);
        }

        public static FileInfo[] GetFiles(string path, string[] patterns, bool subDirectoris, FileAttributes exludeAttributes)
        {
            return GetFiles(new DirectoryInfo(path), patterns, subDirectoris, exludeAttributes);
        }

        #endregion

        #region " Other functions "

        public static bool PathExists(string path)
        {
            // An empty path returns false before DirectoryInfo is built, as its constructor
            // rejects an empty string; a path naming a file rather than a folder also gives false.
            if (path == "")
                return false;

            DirectoryInfo di = new DirectoryInfo(path);
            return di.Exists;
        }

        public static bool FilePatternMatch(string filePattern, string filename)
        {
            // Converts a wildcard into a regex anchored at both ends: "." becomes a literal dot,
            // which may be absent only when nothing but "*" follows it, and "*" becomes ".*", so
            // "*.txt" matches "a.txt", not "a.txt.bak" or "atxt", and "*.*" matches every name.
            string mask = @"\A" + Regex.Replace(filePattern, @"\.(?=\**$)", "<qmark>").Replace(".", @"\.").Replace("*", ".*").Replace("?", ".(1)?").Replace("<qmark>", @"\.?") + @"\z";
            // Matching ignores case, so "*.TXT" also matches "a.txt".
            return Regex.Match(filename, mask, RegexOptions.IgnoreCase).Success;
        }

        public static bool FilePatternsMatch(string[] filePatterns, string filename)
        {
            // Returns true on the first pattern that matches; an empty array gives false, so every
            // entry is filtered out.
            foreach (string filePattern in filePatterns)
            {
                if (FilePatternMatch(filePattern, filename))
                    return true;
            }

            return false;
        }

        public static string AbsolutePath(string path)
        {
            // Only ensures a trailing backslash, e.g. "C:\data" becomes "C:\data\"; the path is
            // not resolved or checked.
            if (!path.EndsWith(@"\"))
                path += @"\";
            return path;
        }

        #endregion

        #region " Delete extra functions "

        public static void DeleteFilesCreatedBefore(string path, string pattern, SearchOption so, DateTime date)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (FileInfo fi in di.GetFiles(pattern, so))
            {
                try
                {
                    // The cut-off is inclusive: a file created exactly at date is deleted. An
                    // error on one file is swallowed so the remaining files are still tried.
                    if (fi.CreationTime <= date)
                        File.Delete(fi.FullName);
                }
                catch {}

            }
        }

        public static void DeleteFilesCreatedBefore(string path, DateTime date)
        {
            // Defaults to every file in the whole tree below path.
            DeleteFilesCreatedBefore(path, "*.*", SearchOption.AllDirectories, date);
        }

        public static void DeleteFilesModifiedBefore(string path, string pattern, SearchOption so, DateTime date)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (FileInfo fi in di.GetFiles(pattern, so))
            {
                try
                {
                    // Same rule as above but by last write time, again inclusive of date.
                    if (fi.LastWriteTime <= date)
                        File.Delete(fi.FullName);
                }
                catch {}

            }
        }

        public static void DeleteFilesModifiedBefore(string path, DateTime date)
        {
            DeleteFilesModifiedBefore(path, "*.*", SearchOption.AllDirectories, date);
        }

        private static void DeleteEmptyFolders(string path)
        {
            List<string> dirs = new List<string>(Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories));
            // Reverse ordinal sort puts children before their parent, so nested empty folders
            // are deleted from the inside out.
            dirs.Sort((a, b) => string.CompareOrdinal(b, a));

            foreach (string dir in dirs)
            {
                // Files are counted at every depth, so a folder holding only empty subfolders
                // counts as empty; the non-recursive Directory.Delete succeeds on it only because
                // its children, sorted first, are already gone.
                if (Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).Length == 0)
                {
                    try
                    {
                        Directory.Delete(dir);
                    }
                    catch {}

                }
            }
        }

        #endregion
    }
}
