/*
 * Detects when a directory tree has stopped changing by folding every file's name, size and last
 * write time into one summed hash and comparing it with the hash from the previous call. Each
 * CheckStableFor call recomputes the hash, so changes are only seen at the moments it is called.
 * The first call, or any call after a change, restarts the timer and reports zero.
 */
using System;
using System.IO;

namespace DRADAVO.ExFile
{
    public class DirMonitor
    {

        #region " Constructors "

        public DirMonitor(string path)
        {
            _path = path;
        }

        #endregion

        #region " Private helpers "

        private int GetHash()
        {
            DirectoryInfo di = new DirectoryInfo(_path);
            FileInfo[] fis = DirUtil.GetFiles(di, "*.*".Split(','), true, 0);

            int result = 0;
            foreach (FileInfo fi in fis)
            {
                // An attribute mask of 0 excludes nothing and "*.*" matches every name, so every
                // file below the path counts, hidden or read-only included.
                result += fi.Name.GetHashCode() + fi.Length.GetHashCode() + fi.LastWriteTime.GetHashCode();
            }

            return result;
        }

        private TimeSpan CalculateStableTime()
        {
            int lastHash = this.GetHash();
            int oldHash = this._lastHash;
            this._lastHash = lastHash;

            if (oldHash != lastHash)
            {
                this._lastCheck = DateTime.Now;
                return new TimeSpan();
            }
            else
            {
                return DateTime.Now.Subtract(this._lastCheck);
            }
        }

        #endregion

        #region " Public methods "

        public bool CheckStableFor(TimeSpan duration)
        {
            return this.CalculateStableTime() > duration;
        }

        #endregion

        #region " Internal fields "

        private DateTime _lastCheck;
        private int _lastHash = -1;
        private string _path;

        #endregion
    }
}
