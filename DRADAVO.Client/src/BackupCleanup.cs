/*
 * Removes old backup files and empty old backup folders from a backup directory tree as a
 * repeating background task. Execute starts at the root folder, and Cleanup walks it depth-first:
 * it recurses into each subdirectory, then tries to remove that subdirectory if it is old and
 * holds no files, and finally removes the old files of the current folder. Files and folders are
 * judged old against DeleteDate, a cutoff derived from the configured number of days.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRADAVO.Client.Properties;

namespace DRADAVO.Client
{
  public class BackupCleanup : BackgroundTask
  {
    /// <summary>
    /// A subdirectory carrying any of these attributes is not descended into, but it is still
    /// removed when it is old and holds no files.
    /// </summary>
    private const FileAttributes IgnoreAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System |
                                    FileAttributes.Device | FileAttributes.Temporary |
                                    FileAttributes.ReparsePoint | FileAttributes.Offline;
    
    private DirectoryInfo _backupDirectory;
    private int _backupDays;
    

    public BackupCleanup (string backupPath, int backupDays)
    {
			Pause = TimeSpan.FromHours(Settings.Default.Background_Interval_BackupCleanupHours);
        
      // Creating the folder up front means the first directory and file listings on the root find
      // an existing folder; if it already exists, this call leaves it as is.
      Directory.CreateDirectory(backupPath);
      _backupDirectory = new DirectoryInfo(backupPath);
      _backupDays = backupDays;
    }

    /// <summary>
    /// Midnight at the start of the day that lies _backupDays days before today. For example, at
    /// 14:30 with 7 days the cutoff is midnight seven days ago.
    /// </summary>
    private DateTime DeleteDate
    {
      get
      {
        DateTime now = DateTime.Now;
        return now.AddDays(-_backupDays).Date;
      }
    }

    private void DeleteOldBackupFiles(DirectoryInfo folder)
    {
      //Delete old backup files
      List<FileInfo> files = new List<FileInfo>(folder.GetFiles("*.*", SearchOption.TopDirectoryOnly));
      foreach (FileInfo fi in files)
      {
        // Each file has its own try, so a file that cannot be deleted is logged and the loop goes
        // on to the next one.
        try
        {
          // Only the creation day is compared, so with 7 days a file made at any time seven days
          // ago or earlier is removed. With 0 days, files made today qualify.
          if(fi.CreationTime.Date <= DeleteDate)
          {
            fi.Delete();
            Application.Logger.LogVerbose("Deleted file '{0}'", fi.Name);
          }
        }
        catch(Exception e)
        {
          Application.Logger.LogWarning("Unable to delete file {0} - {1}", fi.Name, e);
        }
      }
    }

    private void Cleanup(DirectoryInfo folder)
    {
      Application.Logger.LogVerbose("Cleanup folder: " + folder.FullName);
      
      //Recurse subdirectories first
      List<DirectoryInfo> directories = new List<DirectoryInfo>(folder.GetDirectories("*.*", SearchOption.TopDirectoryOnly));
      foreach (DirectoryInfo di in directories)
      {
        if((di.Attributes & IgnoreAttributes) == 0)
          Cleanup(di);

        //Delete empty old backup directories
        if(di.CreationTime <= DeleteDate && di.GetFiles().Length <= 0)
        {
          try
          {
            // A non-recursive delete fails if subfolders remain; the failure is caught below.
            // Recursing first lets emptied subfolders be removed before this parent is tried.
            di.Delete(false);
            Application.Logger.LogVerbose("Deleted empty backup directory '{0}'", di.FullName);
          }
          catch(Exception e)
          {
            Application.Logger.LogWarning("Unable to delete backup directory {0}\r\n{1}", di.FullName, e);
          }
        }
      }
      // The root folder's own files are removed here, but the root folder itself is never deleted,
      // because only child folders are considered.
      DeleteOldBackupFiles(folder);
    }

    public override void Execute()
    {
      Cleanup(_backupDirectory);
    }
  }
}
