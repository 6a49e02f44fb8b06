/*
 * Moves files that match the patterns from a source tree to the same relative paths under a
 * destination tree, at the configured file-moving interval. Execute calls MoveFilesInFolders,
 * which can first require the source folder to pass a 60-second stability check. For each file it
 * clears the read-only flag, creates the target directory and moves the file. Each step wraps its
 * error with the path involved, and the loop logs it, so one bad file does not stop the others.
 */
using System;
using System.IO;
using DRADAVO.Client.Properties;
using DRADAVO.Client.Application;
using DRADAVO.ExFile;

namespace DRADAVO.Client
{
	/// <summary>
	/// Kollar efter filer i källfolder och flyttar upp på rätt plats
	/// </summary>
	public class FileMover : BackgroundTask
	{
		string _sourcePath;
		string _destinationPath;
		string[] _patternArray;
		DirMonitor _dirMonitor;
		bool _waitStable;

		public FileMover(string srcDir,string dstDir, string[] patternArray,bool waitStable)
		{
			this.Pause = TimeSpan.FromSeconds(Settings.Default.Background_Interval_FileMovingSeconds);

			_sourcePath = DirUtil.AbsolutePath(srcDir);
			_destinationPath = DirUtil.AbsolutePath(dstDir);

			// Both roots exist before DirMonitor and the first enumeration use them.
			Directory.CreateDirectory(_sourcePath);
			Directory.CreateDirectory(_destinationPath);
			
			_patternArray = patternArray;
			_dirMonitor = new DirMonitor(_sourcePath);
			_waitStable = waitStable;
		}
		void ClearReadonly(string file)
		{
			try 
			{
				FileUtil.ExcludeAttributes(file,FileAttributes.ReadOnly);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to make file readonly: " + file,e);
			}
		}
		void CreateDestinationDirectory(string path)
		{
			try 
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
			}
			catch (Exception e)
			{
				throw new Exception("Unable to create destination directory: " + path,e);
			}
		}
		void MoveFile(string src,string dst)
		{
			try 
			{
				// dst is passed by ref, so the log and error text show whatever destination
				// FileUtil.Move leaves in it.
				FileUtil.Move(src,ref dst,ExDestFileOption.OverwriteNewerOrChangeAttributes);
				Logger.LogVerbose("Moved file '{0}' to '{1}'",src,dst);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Unable to move (w/rename) from {0} to {1}", src, dst) ,e);
			}
		}

		void MoveFilesInFolders()
		{
			// If CheckStableFor does not return true, the whole run is skipped until the next
			// Pause.
			if (_waitStable)
				if (!_dirMonitor.CheckStableFor(TimeSpan.FromSeconds(60)))
					return;
			
			DirectoryInfo srcdir = new DirectoryInfo(_sourcePath);
			DirectoryInfo dstdir = new DirectoryInfo(_destinationPath);
            
			FileInfo[] fileInfoAL = DirUtil.GetFiles(srcdir, _patternArray, true);

			foreach (FileInfo fileInfo in fileInfoAL)
			{
				// Cutting off the source root gives the file's path relative to it, which is then
				// placed under the destination root to keep the subfolder layout.
				string relsp = fileInfo.FullName.Substring(srcdir.FullName.Length);
				string dstp = Path.Combine(dstdir.FullName,relsp);

				try
				{
					// Empty files stay in the source and are picked up by a later run.
					if (fileInfo.Length == 0)
						continue;

					if (fileInfo.Extension.ToLowerInvariant() == ".tmp")
						continue; //will be replaced by work process

					ClearReadonly(fileInfo.FullName);
					CreateDestinationDirectory(dstp);
					// The \\?\ prefix is the Windows extended-length form, which lets the move
					// work past the classic path length limit.
					MoveFile(Path.Combine(@"\\?\",fileInfo.FullName),Path.Combine(@"\\?\",dstp));
				}
				catch(Exception ex)
				{
					Logger.LogVerbose(ex.ToString());
				}
			}
		}

		public override void Execute()
		{
			MoveFilesInFolders();
		}
	}
}
