/*
 * Collects what the start screen shows: template and recent file lists, file icons, update status,
 * news and tips links, and the file-type filter list for open dialogs. One shared instance is
 * reached through Instance. Most lists are built on first read and cached in fields, while the
 * recent file list is rebuilt on every read. Update status and both feeds go through a client
 * channel to an update service on localhost. The feeds are fetched as local files through a cache
 * address and parsed as syndication feeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel.Syndication;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using Rhino.ApplicationSettings;
using SolbeLor;
using Rhino.UI;
using Image = System.Drawing.Image;

namespace RhinoSplash
{
  sealed class SplashData
  {
    /// <summary>
    /// GetFileIcon asks this cache for small icons.
    /// </summary>
    readonly IconCache m_icon_cache = new IconCache();
    /// <summary>
    /// FavoriteTemplateFiles, InitializeTemplateFiles and IncrementTemplateUsage all share this
    /// counter. A list that has already been cached does not change when counts are incremented
    /// later.
    /// </summary>
    readonly TemplateFileUsageCounter m_template_usage = new TemplateFileUsageCounter();

    public SplashData() { }

    static readonly SplashData instance = new SplashData();
    public static SplashData Instance { get { return instance; } }

    /// <summary>
    /// Only BeginIsUpdateAvailable raises this, and only when a handler is attached and an update
    /// is reported.
    /// </summary>
    public event Action UpdateIsAvailable;

    /// <summary>
    /// The template, favorite, news and tips lists stay null until their property is first read.
    /// The recent list is replaced on every read.
    /// </summary>
    List<string> m_template_files;
    List<string> m_recent_files;
    List<LinkData> m_news_items;
    List<LinkData> m_tips_items;
    List<string> m_favorite_templates;

    /// <summary>
    /// Runs only once, because the list is assigned before any early return. A missing or unset
    /// template folder therefore leaves just the top-ten entries for the rest of the session.
    /// Most-used templates come first, followed by each *.3dm file in the folder that is not
    /// already listed, in the order Directory.GetFiles returns them.
    /// </summary>
    void InitializeTemplateFiles()
    {
      if (m_template_files==null)
      {
        m_template_files = new List<string>();
        m_template_usage.Load();

        m_template_files.AddRange(m_template_usage.TopTenTemplates);
        var template_folder = FileSettings.TemplateFolder;
        if (string.IsNullOrEmpty(template_folder)) return;
        if (!System.IO.Directory.Exists(template_folder)) return;
        var template_files = System.IO.Directory.GetFiles(template_folder, "*.3dm");
        foreach (var filename in template_files)
        {
          // A file can be removed between the folder listing and this check.
          if (!System.IO.File.Exists(filename)) continue;
          if(!m_template_files.Contains(filename))
            m_template_files.Add(filename);
        }
      }
    }

    /// <summary>
    /// Built once from the usage counter's top ten, most used first. Later reads return the same
    /// list object, so a caller's changes to it persist.
    /// </summary>
    public List<string> FavoriteTemplateFiles
    {
      get
      {
        if (m_favorite_templates == null)
        {
          m_template_usage.Load();
          m_favorite_templates = new List<string>(m_template_usage.TopTenTemplates);
        }
        return m_favorite_templates;
      }
    }

    public List<string> TemplateFiles
    {
      get
      {
        InitializeTemplateFiles();
        return m_template_files;
      }
    }

    /// <summary>
    /// Keeps only entries that still exist on disk, in the order the recently opened files setting
    /// gives them.
    /// </summary>
    void InitializeRecentFileList()
    {
      m_recent_files = new List<string>();
      // File menu
      var dirs = FileSettings.RecentlyOpenedFiles();
      foreach (var filename in dirs)
      {
        if (System.IO.File.Exists(filename))
          m_recent_files.Add(filename);
      }
    }

    /// <summary>
    /// Returns a fresh list on every read, so file existence is rechecked each time.
    /// </summary>
    public List<string> RecentFiles
    {
      get
      {
        InitializeRecentFileList();
        return m_recent_files;
      }
    }

    public Image GetFileIcon(string filename)
    {
      return m_icon_cache.IconFromFilename(filename, IconCache.IconSize.Small);
    }

    /// <summary>
    /// Per-user registry path that GetUpdateStatus reads for the stability level.
    /// </summary>
    public static string McNeelUpdateRegistryKey
    {
      get { return @"Software\McNeel\McNeelUpdate"; }
    }
    
    /// <summary>
    /// Reads the flag kept by the toolbar update checker rather than calling GetUpdateStatus.
    /// </summary>
    public bool IsUpdateAvailable
    {
      get
      {
        return Toolbars.Updates.CheckForUpdates.IsUpdateAvailable;
      }
    }

    /// <summary>
    /// A successful GetUpdateStatus call sets this as a side effect.
    /// </summary>
    public string RhinoInstallerPath { get; set; }

    public int CountRunningRhinoProcesses()
    {
      string process_name = Environment.Is64BitProcess ? "Rhino" : "Rhino4";
      var processes = System.Diagnostics.Process.GetProcessesByName(process_name);
      return processes.Length;
    }

    /// <summary>
    /// Modules[0] is the main executable module. Its four file version parts become the result, so
    /// parts 5, 1, 20000 and 1 give 5.1.20000.1. Null is returned when the file has no version
    /// string.
    /// </summary>
    public Version RhinoVersion
    {
      get
      {
        var p = Process.GetCurrentProcess();
        var module = p.Modules[0];
        var version = module.FileVersionInfo;
        if (version == null || version.FileVersion == null)
          return null;

        var rc = new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
        return rc;
      }
    }

    /// <summary>
    /// Maps the installation type to an edition, reads an optional stability level, then registers
    /// the product with the local update service and asks it for status. Beta and BetaLab map to
    /// WIP, and the licensed types map to Release. The result is null when the installation type
    /// has no mapping or when the service exchange throws. On success the installer path is stored
    /// as well.
    /// </summary>
    public ProductUpdateStatus GetUpdateStatus()
    {
      Platform platform = Environment.Is64BitProcess ? Platform.Win64 : Platform.Win32;
      Edition edition = Edition.None;

      switch (Rhino.RhinoApp.InstallationType)
      {
        case Rhino.ApplicationSettings.Installation.Beta:
        case Rhino.ApplicationSettings.Installation.BetaLab:
          edition = Edition.WIP;
          break;
        case Rhino.ApplicationSettings.Installation.Commercial:
        case Rhino.ApplicationSettings.Installation.Educational:
        case Rhino.ApplicationSettings.Installation.EducationalLab:
        case Rhino.ApplicationSettings.Installation.NotForResale:
        case Rhino.ApplicationSettings.Installation.NotForResaleLab:
        case Rhino.ApplicationSettings.Installation.Corporate:
          edition = Edition.Release;
          break;
        case Rhino.ApplicationSettings.Installation.Evaluation:
          edition = Edition.Evaluation;
          break;
        case Rhino.ApplicationSettings.Installation.EvaluationTimed:
          edition = Edition.EvaluationTimed;
          break;
      }

      // Any installation type not listed above leaves Edition.None, and no service call is made.
      if (edition == Edition.None)
      {
        System.Diagnostics.Trace.WriteLine("IsUpdateAvaliableEx returning false; Edition == " + edition);
        return null;
      }

      System.Globalization.CultureInfo ci = new CultureInfo(AppearanceSettings.LanguageIdentifier);
      StabilityLevel stability_level = StabilityLevel.Stable;
      
      // Opened read-only. A missing key, an empty value or an unparseable value keeps
      // StabilityLevel.Stable.
      RegistryKey key = Registry.CurrentUser.OpenSubKey(McNeelUpdateRegistryKey, false);
      // The finally disposes the key even when reading or casting the value throws.
      try
      {
        if (key != null)
        {
          string _tmp = (string)key.GetValue("StabilityLevel");
          if (!string.IsNullOrEmpty(_tmp))
          {
            // Spaces are removed before the case-sensitive parse, so a value written as several
            // words can match a one-word enum name. A value that does not match keeps Stable.
            _tmp = _tmp.Replace(" ", "");
            StabilityLevel value;
            if (Enum.TryParse(_tmp, out value))
              stability_level = value;
          }
        }
      }
      finally
      {
        if (key != null)
          key.Dispose();
      }
      
      try
      {
        // RegisterProduct is sent before GetUpdateStatus with identical arguments. The channel is
        // disposed when the block exits, including on the return.
        using (var channel = new ClientChannel())
        {
          Trace.WriteLine("IsUpdateAvaliableEx() Connecting to McNeelUpdate service.");
          channel.Create("localhost");
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.RegisterProduct()");
          channel.RegisterProduct(CallerId.ForCurrentUser(), new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5"), RhinoVersion, platform, edition, ci, stability_level);
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.GetUpdateStatus()");
          var rc = channel.GetUpdateStatus(CallerId.ForCurrentUser(), new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5"), RhinoVersion, platform, edition, ci, stability_level);
          Trace.WriteLine("IsUpdateAvaliableEx() setting RhinoInstallerPath to " + rc.InstallerPath);
          RhinoInstallerPath = rc.InstallerPath;
          Trace.WriteLine(string.Format("IsUpdateAvaliableEx() received data: {0}", rc));
          Trace.WriteLine(string.Format("IsUpdateAvaliableEx() returning {0}.", rc.IsUpdateAvailable));
          return rc;
        }
      }
      catch (Exception ex)
      {
        // Any failure, including failing to connect to the service, is only traced and becomes a
        // null result.
        Trace.WriteLine("IsUpdateAvailableEx() threw following exception:");
        Trace.Write(ex);
        return null;
      }
    }

    /// <summary>
    /// Runs synchronously on the caller's thread. The handler check comes first, so
    /// IsUpdateAvailable is never read when nothing is subscribed.
    /// </summary>
    public void BeginIsUpdateAvailable()
    {
      if( UpdateIsAvailable!=null && IsUpdateAvailable)
      {
        UpdateIsAvailable();
      }
    }

    /// <summary>
    /// Increments the count for the file, then asks the counter to save. The counter ignores a null
    /// or empty name.
    /// </summary>
    public void IncrementTemplateUsage(string filename)
    {
      m_template_usage.IncrementCounter(filename);
      m_template_usage.Save();
    }

    /// <summary>
    /// Hands the string to the shell so its default handler opens it. Only an exception whose exact
    /// type name is Win32Exception triggers the fallback, which starts IExplore.exe with the link
    /// as its argument. Any other exception is dropped silently, and a failure of the fallback
    /// shows a message box.
    /// </summary>
    public void OpenLink(string URL)
    {
      if (string.IsNullOrEmpty(URL)) return;
      try
      {
        System.Diagnostics.Process.Start(URL);
      }
      catch (Exception ex)
      {
        // Fall back on IExplore, for people running XP with IE8. Earlier versions
        // of windows won't get this far as IE v8 is the lowest one we support.
        if (ex.GetType().ToString() == "System.ComponentModel.Win32Exception")
        {
          try
          {
            var psi = new System.Diagnostics.ProcessStartInfo("IExplore.exe", URL);
            System.Diagnostics.Process.Start(psi);
          }
          catch (Exception ex1)
          {
            System.Windows.Forms.MessageBox.Show("Failed to open document in default browser:" + ex1);
          }
        }
      }
    }

    /// <summary>
    /// Reads each plug-in registered under the machine-wide key for this process's bitness and
    /// keeps those whose Type value is 4. Each string value under a plug-in's FileTypes subkey
    /// supplies a description (the value name) and a wildcard list. The result starts with the All
    /// Supported Files, Rhino 3D Models and Rhino Worksession entries in that order, followed by
    /// the plug-in entries sorted alphabetically, each in the form "description|patterns".
    /// </summary>
    public static System.Collections.Generic.List<string> GetSupportedFileTypes()
    {
      // We can generate this dynamically by reading the local machine's registry
      // Plug-ins section.

      // I am going to add all files as one element, and add that entire string as the first
      // element of the list.  Then I will add each element individually.

      var filter_strings = new List<string>();
      // Filled in step with filter_strings, so index i in one list matches index i in the other.
      var custom_types = new List<string>();

      string platform_key = Environment.Is64BitProcess ? @"Software\McNeel\Rhinoceros\5.0x64\Plug-ins" : @"Software\McNeel\Rhinoceros\5.0\Plug-ins";

      using (RegistryKey plugins_key = Registry.LocalMachine.OpenSubKey(platform_key))
      {
        if (null != plugins_key)
          // Plugins key not valid?  Then assume that we return the default list.
        {
          foreach (string plugin_guid in plugins_key.GetSubKeyNames())
          {
            using (RegistryKey plugin_key = plugins_key.OpenSubKey(plugin_guid))
            {
              if (null != plugin_key)
              {
                // The as int? cast yields null for a missing value or one that is not a 32-bit
                // number, and such plug-ins are skipped.
                var type = plugin_key.GetValue("Type") as int?;
                // This is kept forward compatible.  Since 5.0 beta 3, the only type we've seen here
                // was plug-in version 2 (== 4) plugins, so just check against the value 4.
                if (type != null && type == 4)
                {
                  using (RegistryKey file_types_key = plugins_key.OpenSubKey(plugin_guid + "\\FileTypes"))
                  {
                    if (null != file_types_key)
                    {
                      foreach (string file_type in file_types_key.GetValueNames())
                      {
                        object value = file_types_key.GetValue(file_type);
                        string str = value as string;
                        if (str != null)
                        {
                          custom_types.Add(file_type);

                          // Each part is normalized: leading '*' and '.' characters are stripped
                          // in any order, then "*." is put back. For example, "dwg;.dxf;*.dwf"
                          // becomes "*.dwg;*.dxf;*.dwf".
                          string[] wildcard_parts = str.Split(";".ToCharArray());
                          var sb = new System.Text.StringBuilder();
                          foreach (string _tmp in wildcard_parts)
                          {
                            string wildcard = _tmp.TrimStart("*.".ToCharArray());
                            wildcard = "*." + wildcard;
                            if (sb.Length > 0) sb.Append(";");
                            sb.Append(wildcard);
                          }

                          filter_strings.Add(sb.ToString());
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Joins every plug-in pattern list with semicolons and appends the three built-in extensions
      // to form the combined entry.
      var all_types = new StringBuilder();
      foreach (var x in filter_strings)
      {
        if (all_types.Length > 0) all_types.Append(";");
        all_types.Append(x);
      }
      all_types.Append(";*.3dm;*.3dx;*.rws");

      var rc = new List<string>();
      for (int i = 0; i < filter_strings.Count; i++)
      {
        rc.Add(custom_types[i] + "|" + filter_strings[i]);
      }
      // Sorting happens before the inserts so the three built-in entries stay on top. They are
      // inserted at index 0 in the reverse of their final order.
      rc.Sort();

      rc.Insert(0, Localization.LocalizeString("Rhino Worksession", 15) + "|*.rws");
      rc.Insert(0, Localization.LocalizeString("Rhino 3D Models", 21) + "|*.3dm;*.3dx");
      rc.Insert(0, Localization.LocalizeString("All Supported Files", 22) + " (*.*)|" + all_types.ToString());

      return rc;
    }

    /// <summary>
    /// The link is escaped twice and then appended to a fixed cache address, so a space becomes
    /// %2520 rather than %20.
    /// </summary>
    static string BitsCacheUrl(string url)
    {
      var enc_uri = Uri.EscapeDataString(Uri.EscapeDataString(url));
      var rc = "http://store.vendor.example/bits_cache/" + enc_uri;
      return rc;
    }

    /// <summary>
    /// Only absolute http or https links pass. Relative links and other schemes are rejected.
    /// </summary>
    static bool IsWebLink(Uri uri)
    {
      return uri != null && uri.IsAbsoluteUri &&
        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>
    /// Returns "en" for en-US. Otherwise it returns the two characters after the dash in the
    /// culture name, lowercased, so de-DE gives "de" and zh-CN gives "cn".
    /// </summary>
    static string TwoLetterLangName()
    {
      string l = "en";

      CultureInfo ci = new CultureInfo(AppearanceSettings.LanguageIdentifier);
      if (ci.Name != "en-US")
        l = ci.Name.Substring(3, 2);
      return l.ToLower();
    }

    /// <summary>
    /// Picks the feed for the current language, downloads it through the service, and reads up to
    /// 16 items. The counter is compared before it is incremented, so i values 0 to 15 pass. Each
    /// alternate web link of an item adds an entry labeled with the item's title. Exceptions are
    /// swallowed, and if one occurs before the list is created, m_news_items stays null and the
    /// next read of NewsItems tries again.
    /// </summary>
    void InitializeNewsItems()
    {
      try
      {
        string site_uri = "http://blog.product.example/feeds/posts/default";
        string lang_str = TwoLetterLangName();
        if (lang_str != "en")
          site_uri = lang_str == "cn" ? "http://blog.cn.product.example/?feed=rss2" : string.Format("http://blog.{0}.product.example/feeds/posts/default", lang_str);

        // DownloadFile returns null on failure, and File.Exists(null) is false, so a failed
        // download simply returns.
        var filename =  DownloadFile(BitsCacheUrl(site_uri));
        if (!System.IO.File.Exists(filename)) return;
        using (System.IO.TextReader r = new System.IO.StreamReader(filename))
        {
          var xmlTextReader = new XmlTextReader(r);
          // Clearing the resolver stops the reader from fetching external resources that the feed
          // references.
          xmlTextReader.XmlResolver = null;
          var syndicationFeed = SyndicationFeed.Load(xmlTextReader);
          m_news_items = new List<LinkData>();

          if (syndicationFeed != null)
          {
            int i = 0;
            foreach (var item in syndicationFeed.Items)
            {
              if (i++ > 15) break;
              var syndicationItem = item;
              var link_data = new LinkData();

              for (int j = 0; j < syndicationItem.Links.Count; j++)
              {
                var link = syndicationItem.Links[j];
                if (link.RelationshipType == "alternate" && IsWebLink(link.Uri))
                {
                  link_data.Url = syndicationItem.Links[j].Uri.ToString();
                  link_data.Label = syndicationItem.Title.Text;
                  link_data.ToolTip = syndicationItem.Title.Text;
                  m_news_items.Add(link_data);
                }
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Retries initialization on each read while the list is still null, so this can return null
    /// when the feed cannot be loaded.
    /// </summary>
    public List<LinkData> NewsItems
    {
      get
      {
        if( m_news_items==null)
        {
          InitializeNewsItems();
        }
        return m_news_items;
      }
    }

    /// <summary>
    /// Asks the local update service to download the remote file and returns the local path it
    /// reports, passing a four-hour TimeSpan. An exception is reported through the host and results
    /// in null.
    /// </summary>
    string DownloadFile(string remotePath)
    {
      try
      {
        using (var channel = new ClientChannel())
        {
          Trace.WriteLine("IsUpdateAvaliableEx() Connecting to McNeelUpdate service.");
          channel.Create("localhost");
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.DownloadFile()");
          return channel.DownloadFile(remotePath, TimeSpan.FromHours(4));
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return null;
    }

    /// <summary>
    /// Follows the same steps as InitializeNewsItems but against the tips feeds, filling
    /// m_tips_items with up to 16 items.
    /// </summary>
    void InitializeTipsItems()
    {
      try
      {
        string site_uri = "http://tips.product.example/feeds/posts/default";
        string lang_str = TwoLetterLangName();
        if (lang_str != "en")
          site_uri = lang_str == "cn" ? "http://tips.cn.product.example/?feed=rss2" : string.Format("http://tips.{0}.product.example/feeds/posts/default", lang_str);

        var filename =  DownloadFile(BitsCacheUrl(site_uri));
        if (!System.IO.File.Exists(filename)) return;
        using (System.IO.TextReader r = new System.IO.StreamReader(filename))
        {
          var xmlTextReader = new XmlTextReader(r);
          xmlTextReader.XmlResolver = null;
          var syndicationFeed = SyndicationFeed.Load(xmlTextReader);
          m_tips_items = new List<LinkData>();

          int i = 0;
          if (syndicationFeed != null)
          {
            foreach (var item in syndicationFeed.Items)
            {
              if (i++ > 15) break;
              var syndicationItem = item;
              var link_data = new LinkData();
              for (int j = 0; j < syndicationItem.Links.Count; j++)
              {
                var link = syndicationItem.Links[j];
                if (link.RelationshipType == "alternate" && IsWebLink(link.Uri))
                {
                  link_data.Url = syndicationItem.Links[j].Uri.ToString();
                  link_data.Label = syndicationItem.Title.Text;
                  link_data.ToolTip = syndicationItem.Title.Text;
                  m_tips_items.Add(link_data);
                }
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Like NewsItems, this stays null and retries on each read while the tips feed cannot be
    /// loaded.
    /// </summary>
    public List<LinkData> TipsItems
    {
      get
      {
        if (m_tips_items == null)
        {
          InitializeTipsItems();
        }
        return m_tips_items;
      }
    }
  }
}
