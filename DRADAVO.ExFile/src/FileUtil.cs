/*
 * Copies, moves and deletes single files and reads or changes their attribute flags, with
 * ExDestFileOption choosing what happens when the destination already exists.
 * ClearDestinationFilename settles the conflict first and returns the name to write to. The Move
 * and Copy overloads that take an option then use that name. UniqueFilenameHash supplies the free
 * names for both rename options.
 */
using System.IO;

namespace DRADAVO.ExFile
{
    public enum ExDestFileOption { none, overwrite, renameSource, renameDestination, OverwriteNewerOrChangeAttributes };


    public static class FileUtil
    {
        /// <summary>
        /// Appends "#n" before the extension, with n counting up from 1 until no file has that
        /// name: if "a.txt" and "a#1.txt" exist, the result is "a#2.txt". A name that is already
        /// free is returned as is.
        /// </summary>
        public static string UniqueFilenameHash(string fullName)
        {
            Path.GetFullPath(fullName);
            string path = Path.GetDirectoryName(fullName);
            string filename = Path.GetFileNameWithoutExtension(fullName);
            string extension = Path.GetExtension(fullName);

            string testfullname = fullName;
            int n = 1;
            while (File.Exists(testfullname))
            {
                testfullname = Path.Combine(path, string.Format("{0}#{1}{2}", filename, n++, extension));
            }

            return testfullname;
        }

        public static string ClearDestinationFilename(string filename, ExDestFileOption option)
        {
            if (File.Exists(filename))
            {
                switch (option)
                {
                    // The name is returned unchanged even though the file exists, so the following
                    // File.Move or File.Copy without overwrite fails.
                    case ExDestFileOption.none:
                        return filename;
                    // The moved file is the newer one: a read-only destination is cleared and replaced.
                    case ExDestFileOption.OverwriteNewerOrChangeAttributes:
                        ExcludeAttributes(filename, FileAttributes.ReadOnly);
                        goto case ExDestFileOption.overwrite;
                    case ExDestFileOption.overwrite:
                        Delete(filename);
                        return filename;
                    // The existing file stays; the incoming one gets a free "#n" name instead.
                    case ExDestFileOption.renameSource:
                        return UniqueFilenameHash(filename);
                    // The existing file is moved aside to a free "#n" name, freeing the original
                    // name for the incoming file.
                    case ExDestFileOption.renameDestination:
                        string nd = UniqueFilenameHash(filename);
                        Move(filename, nd);
                        return filename;
                }
            }
            return filename;
        }

        public static void Move(string src, string dst)
        {
            File.Move(src, dst);
        }

        /// <summary>
        /// dst is passed by ref so the caller learns the name actually used, which differs under
        /// renameSource.
        /// </summary>
        public static void Move(string src, ref string dst, ExDestFileOption option)
        {
            dst = ClearDestinationFilename(dst, option);
            Move(src, dst);
        }

        public static void Copy(string src, string dst)
        {
            File.Copy(src, dst);
        }

        public static void Copy(string src, string dst, ExDestFileOption option)
        {
            dst = ClearDestinationFilename(dst, option);
            // Overwrite is false; under the overwrite option the target was deleted just before.
            // The chosen name is not passed back to the caller here.
            File.Copy(src, dst, false);
        }

        public static void Delete(string src)
        {
            File.Delete(src);
        }

        public static bool HasAttributes(string src, FileAttributes fa)
        {
            // True when any one of the given flags is set, not only when all of them are.
            return (File.GetAttributes(src) & fa) == 0 ? false : true;
        }

        public static void IncludeAttributes(string src, FileAttributes fa)
        {
            // Only the given flags change; all other attribute flags are kept.
            File.SetAttributes(src, File.GetAttributes(src) | fa);
        }

        public static void ExcludeAttributes(string src, FileAttributes fa)
        {
            File.SetAttributes(src, File.GetAttributes(src) & ~fa);
        }

    }
}
