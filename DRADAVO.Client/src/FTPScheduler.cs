/*
 * Turns a server-supplied client configuration into FTP channels plus their housekeeping
 * background tasks, and drives the lifecycle of both. LoadConfig creates a fresh task collection
 * and channel list. For each configured channel it builds an FTPChannel and, depending on
 * application settings, adds backup cleanup, folder cleanup and file-moving tasks. Start runs the
 * background tasks. StartTransfer asks the server whether deliveries are waiting, then starts
 * transmitting on every channel and starts receiving only when files wait. Stop aborts active
 * transfers and the tasks. Start needs a loaded configuration, and StartTransfer and Stop need a
 * started scheduler; otherwise each returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Xml.Serialization;
using DRADAVO.Client.DRADAVO_SOAP;
using DRADAVO.Client.Properties;
using DRADAVO.FTP;

namespace DRADAVO.Client
{
  public class FTPScheduler
  {
    #region Private Fields
    private bool _started = false;
    private DRADAVO.Client.DRADAVO_SOAP.ClientConfig _cfg = null;
    /// <summary>
    /// Null until LoadConfig runs; IsTransfering reads it only after Start, which itself needs a
    /// loaded configuration.
    /// </summary>
    private List<FTPChannel> _ftpChannels = null;
        #endregion

    #region Public Properties
    public List<FTPChannel> Channels
    {
      get
      {
        return _ftpChannels;
      }
       
    }
    #endregion

    public FTPScheduler()
    {
    }

    #region Private Properties
    #endregion

    #region Public Properties

    public DRADAVO.Client.DRADAVO_SOAP.ClientConfig Config { get { return _cfg; } }
    public int TransferIntervalMilliseconds
    {
      get
      {
        // Converts the idle interval from minutes to milliseconds: 5 minutes gives 5 × 60 × 1000 =
        // 300000. Reading it before LoadConfig throws, because _cfg is still null.
        return _cfg.TransferIntervalIdleMin * 60 * 1000;
      }
    }

    public bool IsConfigLoaded { get { return _cfg != null; } }

    public bool IsStarted { get { return _started; } }

    public bool IsTransfering
    {
      get
      {
        if (!IsStarted) return false;

        foreach (FTPChannel ch in _ftpChannels)
          if (ch.IsTransfering)
            return true;
        return false;
      }
    }
    #endregion

    #region Public Methods
    public void LoadConfig(DRADAVO.Client.DRADAVO_SOAP.ClientConfig clcfg)
    {
      // A null configuration leaves the current channels, tasks and configuration unchanged.
      if (clcfg == null) return;

      // Each load replaces the task collection, so Start and Stop afterwards act only on tasks
      // added by this load.
      _backgroundTasks = new BackgroundTasks();

      _cfg = clcfg;

      _ftpChannels = new List<FTPChannel>();

      foreach (DRADAVO.Client.DRADAVO_SOAP.ChannelConfig cn in _cfg.Channels)
      {
        try
        {
            // If anything in this block throws after some tasks are added, those tasks stay in the
            // collection even though the channel is not added to the list.
            FTPChannel ftp = new FTPChannel(_cfg, cn);

            //Creates new background task for cleaning old backup file
            //from local channel's backup directory
            if (Settings.Default.Background_Enable_BackupCleanup)
            {
                Application.Logger.LogVerbose("Adding backup cleanup path: " + ftp.LocalChannelBackupPath);
                _backgroundTasks.AddTask(new BackupCleanup(ftp.LocalChannelBackupPath, Settings.Default.Background_Setting_BackupDays));
            }

            //Creates new background tasks for cleaning send and receive channel directories
            //from local channel's and files formatted by predefined file patterns
            if (Settings.Default.Background_Enable_FolderCleanup)
            {
                // The channel's own send and receive folders both get a cleanup task using the
                // same file and clean patterns.
                _backgroundTasks.AddTask(new FolderCleanup(ftp.LocalChannelSendPath, cn.FilePatterns, cn.CleanPatterns, false));
                _backgroundTasks.AddTask(new FolderCleanup(ftp.LocalChannelRecievePath, cn.FilePatterns, cn.CleanPatterns, false));
            }

            //Creates new background tasks for moving formatted files into and from 
            //local channel's send and receive directories

            //Sending
            //Clean local directory, move formatted files to local channel directory
            if (!String.IsNullOrEmpty(cn.LocalSend))
            {
                if (Settings.Default.Background_Enable_FolderCleanup)
                {
                    // These tasks exist only when the channel names a local send folder; the mover
                    // copies matching files from that folder into the channel's send folder.
                    _backgroundTasks.AddTask(new FolderCleanup(cn.LocalSend, cn.FilePatterns, cn.CleanPatterns, true));
                }

                if (Settings.Default.Background_Enable_FileMoving)
                {
                    _backgroundTasks.AddTask(new FileMover(cn.LocalSend, ftp.LocalChannelSendPath, cn.FilePatterns, true));
                }
            }
                
            //Receiving
            //Move formatted files from local channel directory to local directory
            if (!String.IsNullOrEmpty(cn.LocalReceive) && Settings.Default.Background_Enable_FileMoving)
            {
                // The opposite direction: matching files move from the channel's receive folder
                // out to the configured local receive folder.
                _backgroundTasks.AddTask(new FileMover(ftp.LocalChannelRecievePath, cn.LocalReceive, cn.FilePatterns, false));
            }

            _ftpChannels.Add(ftp);
        }
        catch (Exception ex)
        {
            string message = "Unable to initialize channel '{0}' please check setup: {1}";
            // Only the exception message is logged, and the loop goes on with the next channel.
            Application.Logger.LogError(message, cn.Name, ex.Message);
        }

      }
    }

    public void Start()
    {
      if (!IsConfigLoaded) return;
      if (IsStarted) return;

      _backgroundTasks.Start();

      Application.Logger.LogInformation("Scheduler started");
      _started = true;
    }

    public void Stop()
    {
      if (!IsConfigLoaded) return;
      if (!IsStarted) return;

      // Only channels that are in the middle of a transfer are aborted.
      foreach (FTPChannel ch in _ftpChannels)
        if (ch.IsTransfering)
          ch.Abort();

      _backgroundTasks.Abort();

      Application.Logger.LogInformation("Scheduler stopped");
      _started = false;
    }
    #endregion
    
    /// <summary>
    /// Checks if there are any pending deliveries that are ready to be
    /// recieved for the aoolcation's configuration
    /// </summary>
    public Boolean CheckFilesReadyForReceive()
    {
        // Uses its own proxy and cookie container, separate from the one in Config, and logs in
        // afresh on every call with the stored credentials. A failed login reports no files ready.
        TORTEBEXServices remote = new TORTEBEXServices();
        remote.CookieContainer = new CookieContainer();
        if (!remote.Login(DRADAVO.Client.Config.Current.DRADAVO_Login, DRADAVO.Client.Config.Current.DRADAVO_Password))
        {
            return false;
        }
        else
        {
            return remote.CheckReceiveFiles();
        }
    }


    public void StartTransfer()
    {
        // The server check runs before the guards, so the server is contacted on every call, even
        // one that then returns early.
        Boolean hasFiles = CheckFilesReadyForReceive();
      if (!IsConfigLoaded) return;
      if (!IsStarted) return;

      foreach (FTPChannel ch in _ftpChannels)
      {
        // Every channel transmits; receiving starts only when the server reported waiting
        // deliveries.
        ch.StartTransmit();
        if(hasFiles)
            ch.StartReceive();
      }
    }

    #region Private Fields
    #endregion



    #region BackgroundTasks
 
    /// <summary>
    /// Starts as an empty collection; LoadConfig replaces it before Start can run any tasks.
    /// </summary>
    private BackgroundTasks _backgroundTasks = new BackgroundTasks();
 
    #endregion BackgroundTasks
  }

}
