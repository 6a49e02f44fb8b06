/*
 * Holds a single process-wide store for the client's account credentials and its link to the
 * remote configuration service. The static constructor builds the one instance, which creates a
 * SOAP service proxy with a cookie container and loads the older local client configuration. The
 * credential properties read the registry first and fall back to that older configuration. Load
 * logs in and fetches the server's client configuration through the shared proxy, and Save sends a
 * configuration back through the same proxy. CopyFromOldConfiguration moves local values into a
 * configuration object received from the server.
 */
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DRADAVO.Client
{
  public class Config
  {
    #region static

    private const string localSetupKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\norlaza.net\localsetup";

    private static readonly Config _current;

    /// <summary>
    /// Runs once, before the first use of the type. An exception thrown while loading the old
    /// configuration or creating the proxy therefore surfaces as a type initialization failure.
    /// </summary>
    static Config()
    {
      _current = new Config();
    }
    #endregion

    private DRADAVO.Client.DRADAVO_SOAP.TORTEBEXServices _cl_service;

    private Config() 
    {
        _cl_service = new DRADAVO.Client.DRADAVO_SOAP.TORTEBEXServices();
        // Without a cookie container the proxy would not keep cookies between calls. A session set
        // by Login would then be lost before the later GetClientConfig or SetClientConfig calls.
        _cl_service.CookieContainer = new CookieContainer();
        _oldClientConfig = ClientConfig.Load();
    }

    public static Config Current { get { return _current; } }

	
    private ClientConfig _oldClientConfig;
    /// <summary>
    /// Overwrites the listed fields of the server object with the locally stored values, whatever
    /// the server sent. The local LocalPath is stored as the server's LocalRoot.
    /// </summary>
    public void CopyFromOldConfiguration(DRADAVO.Client.DRADAVO_SOAP.ClientConfig newConfig)
    {
        //only values that are server-supported
        newConfig.EnableMailReporting = _oldClientConfig.EnableMailReporting;
        newConfig.KeepAlive = _oldClientConfig.KeepAlive;
        newConfig.LocalRoot = _oldClientConfig.LocalPath;
        newConfig.MailBCCRecipients = _oldClientConfig.MailBCCRecipients;
        newConfig.MailRecipients = _oldClientConfig.MailRecipients;
        newConfig.SMTPServer = _oldClientConfig.SMTPServer;
        newConfig.TCPTimeOut = _oldClientConfig.TCPTimeOut;
        newConfig.TransferIntervalBusy = _oldClientConfig.TransferIntervalBusy;
        newConfig.TransferIntervalIdleMin = _oldClientConfig.TransferIntervalIdleMin;

        //channel values
        ChannelConfig channelOld;
        foreach (DRADAVO.Client.DRADAVO_SOAP.ChannelConfig channelNew in newConfig.Channels)
        {
            // Old channels are looked up by the new channel's alias. When the lookup gives null,
            // that channel keeps the values the server sent.
            channelOld = (ChannelConfig)_oldClientConfig.Channels[channelNew.Alias];
            if (channelOld != null)
            {
                channelNew.LocalSend = channelOld.LocalSend;
                channelNew.LocalReceive = channelOld.LocalReceive;
                // The old channel's PatternArray replaces the server's file pattern list
                // wholesale.
                channelNew.FilePatterns = channelOld.PatternArray;
            }
        }
    }


    public string DRADAVO_Login
    {
      get 
      {
          // The registry value is used when present; otherwise (also when the key was never made)
          // the account name from the older configuration is returned.
          return (string)Registry.GetValue(localSetupKey, "Login", null) ?? _oldClientConfig.AccountName;
      }
      // Writes a string value under the local machine key, so the current process needs write
      // access there.
      set { Registry.SetValue(localSetupKey, "Login", value); }
    }
    public string DRADAVO_Password
    {
      get
      {
          // Stored encrypted for the current user; without a stored value the older configuration's
          // password is returned.
          byte[] pwd = Registry.GetValue(localSetupKey, "Password", null) as byte[];
          // The data was protected with the current-user scope, so it only unprotects for the same
          // Windows user who stored it. No extra entropy is used, matching the setter.
          return pwd == null ? _oldClientConfig.AccountPassword : Encoding.UTF8.GetString(ProtectedData.Unprotect(pwd, null, DataProtectionScope.CurrentUser));
      }
      // Stored as a binary registry value. Assigning null makes Encoding.GetBytes throw
      // ArgumentNullException.
      set { Registry.SetValue(localSetupKey, "Password", ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)); }
    }

    //Returns configuration from the FTC service if such exists
    public DRADAVO.Client.DRADAVO_SOAP.ClientConfig LoadRemoteConfig()
    {
        // Uses the credential properties, so registry values win and the older configuration fills
        // in any that are absent.
        return Load(DRADAVO_Login, DRADAVO_Password);
    }

    //Returns configuration from the FTC service if such exists
    public DRADAVO.Client.DRADAVO_SOAP.ClientConfig Load(string username, string password)
    {
        // Missing credentials return null without contacting the server; empty strings are still
        // sent.
        if (username == null || password == null) return null;


        // A rejected login also yields null, so callers cannot tell it apart from missing
        // credentials.
        if (!_cl_service.Login(username, password)) return null;

        return _cl_service.GetClientConfig();
    }
    public void Save(DRADAVO.Client.DRADAVO_SOAP.ClientConfig clientConfig)
    {
        // Relies on the same proxy and cookie container, so a session from an earlier Load is
        // reused here.
        _cl_service.SetClientConfig(clientConfig);
    }

  }
}
