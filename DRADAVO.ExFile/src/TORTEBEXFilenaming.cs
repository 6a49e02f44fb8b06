using System.Text.RegularExpressions;


namespace DRADAVO.ExFile
{
    public static class TORTEBEXFilenaming
    {
        // TORTEBEX-priority-alias-id.ext
        private const string DRADAVOMask2 = "TORTEBEX-{0:000}-{1}-{2:00000000}{3}";

        /// <summary>
        /// The id is only the digits before the first extension; the non-greedy alias stops at the
        /// first "-digits." that follows.
        /// </summary>
        private static Regex DRADAVORegEx = new Regex(@"^TORTEBEX-(?<priority>\d+)-(?<alias>.*?)-(?<id>\d+)(?<extension>\.\w+)");

        /// <summary>
        /// Priority is padded to 3 digits and id to 8, e.g. (42, "abc", ".txt", 5) gives
        /// "TORTEBEX-005-abc-00000042.txt". The ext is expected to include its dot.
        /// </summary>
        public static string DRADAVOFilename(int id, string alias, string ext, int priority)
        {
            return string.Format(DRADAVOMask2, priority, alias, id, ext);
        }

        public static bool IsDRADAVOFilename(string filename)
        {
            return DRADAVORegEx.IsMatch(filename);
        }

        public static int GetDRADAVOFilenameID(string filename)
        {
            // Throws when the name does not match, since the empty group value cannot be parsed.
            return int.Parse(DRADAVORegEx.Match(filename).Groups["id"].Value);
        }
    }
}
