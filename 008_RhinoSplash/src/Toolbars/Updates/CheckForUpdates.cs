/*
 * Reads and writes per-user update preferences in the registry, builds a description of the
 * running installation, and uses it either to open an update web page or to query a local update
 * service. Settings keep only non-default values, and reads fall back to defaults when the key or
 * value is missing or unreadable. GetUpdateStatus stores the installer path returned by the
 * service in a static property. InstallUpdates does nothing until a status query has stored a path
 * there. IsUpdateAvailable contacts the service only while the new update system setting is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SolbeLor;
using Microsoft.Win32;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.UI;

namespace Toolbars.Updates
{
  static class CheckForUpdates
  {
    /// <summary>
    /// These defaults are returned whenever the registry key or value is absent, and setters delete
    /// the stored value instead of writing one equal to the default.
    /// </summary>
    const bool DefaultUpdateEnabled = true;
    const bool DefaultDailyBuildsEnabled = false;

    /// <summary>
    /// Rhino WIP editions by default get the Release Candidate updates.
    /// </summary>
    static StabilityLevel DefaultStabilityLevel
    {
      // This default also replaces a stored stability level that fails to parse, or a stored Daily
      // level while daily builds are off.
      get
      {
        if (RhinoApp.InstallationType == Installation.Beta ||
            RhinoApp.InstallationType == Installation.BetaLab)
          return StabilityLevel.ReleaseCandidate;

        return StabilityLevel.Stable;
      }
    }

    /// <summary>
    /// Checks to see if an update is currently available.
    /// </summary>
    public static bool IsUpdateAvailable
    {
      get 
      {
        // Reports false when the update system is disabled or the query yields null, for example
        // on an unknown edition or a service error.
        if (UseNewUpdateSystem)
        {
          var data = GetUpdateStatus();
          if (null != data)
            return data.IsUpdateAvailable;
        }
        return false;
      }
    }

    /// <summary>
    /// Launches installer
    /// </summary>
    public static void InstallUpdates()
    {
      // RhinoInstallerPath is assigned only in GetUpdateStatus, so the install is skipped until a
      // status query has returned data.
      if (string.IsNullOrEmpty(RhinoInstallerPath))
      {
        DebugTrace("Install skipped because SplashData.Instance.RhinoInstallerPath is empty");
        return;
      }

      if (!File.Exists(RhinoInstallerPath))
      {
        DebugTrace(string.Format("Install skipped because '{0}' does not exist.",
          RhinoInstallerPath));
        return;
      }

      // The path is quoted so a path with spaces stays one argument; /i installs the package and
      // /qb limits the installer to basic UI.
      var args = string.Format("/i \"{0}\" /qb RMA_REQUIRE_DOTNET4_FULL=0", RhinoInstallerPath);
      DebugTrace(string.Format("Launching installer: {0} {1}", "msiexec.exe", args));
      // Process.Start returns as soon as msiexec is launched and does not wait for the install to
      // finish.
      Process.Start("msiexec.exe", args);
    }

    public static bool UseNewUpdateSystem
    {
      get 
      {
        // Opened read-only; a missing key means nothing has been stored yet.
        using (var key = Registry.CurrentUser.OpenSubKey(McNeelUpdateRegistryKey, false))
        {
          if (null == key)
            return DefaultUpdateEnabled;

          // Read the setting for disabling the new update system.
          var enabled = (string)key.GetValue(UpdateEnabledString);
          if (string.IsNullOrEmpty(enabled))
            return DefaultUpdateEnabled;

          // Only the first character counts, case-insensitively: "Yes", "true" and "1" enable,
          // while "False", "no" or any other text disables. The setter writes bool.ToString(), so
          // "False" round-trips to false.
          var c = (enabled.ToLowerInvariant())[0];
          if ('y' == c || 't' == c || '1' == c)
            return true;

          return false;
        }
      }
      set
      {
        // CreateSubKey opens the key for writing, or creates it if it is missing.
        using (var key = Registry.CurrentUser.CreateSubKey(McNeelUpdateRegistryKey))
        {
          if (null == key)
            return;

          // Remove the deprecated UseV5 registry value.
          try { key.DeleteValue(UseV5String); } catch { }

          // Setting true, the default, removes the value so that readers fall back on the default
          // instead of reading a stored copy.
          if (value == DefaultUpdateEnabled)
            try { key.DeleteValue(UpdateEnabledString); } catch { }
          else
            key.SetValue(UpdateEnabledString, value.ToString());
        }
      }
    }

    public static bool DailyBuildsEnabled
    {
      get
      {
        using (var key = Registry.CurrentUser.OpenSubKey(McNeelUpdateRegistryKey, false))
        {
          if (null == key)
            return DefaultDailyBuildsEnabled;
          var enabled = (string)key.GetValue(DailyBuildsEnabledString);
          if (string.IsNullOrEmpty(enabled))
            return DefaultDailyBuildsEnabled;

          var c = (enabled.ToLowerInvariant())[0];
          if ('y' == c || 't' == c || '1' == c)
            return true;

          return false;
        }
      }
      set
      {
        using (var key = Registry.CurrentUser.CreateSubKey(McNeelUpdateRegistryKey))
        {
          if (null == key)
            return;
          // Passing false stops DeleteValue from throwing when the value is already absent.
          if (value == DefaultDailyBuildsEnabled)
            key.DeleteValue(DailyBuildsEnabledString, false);
          else
            key.SetValue(DailyBuildsEnabledString, value.ToString());
        }
      }
    }

    public static StabilityLevel MinimumStabilityLevel
    {
      get
      {
        using (var key = Registry.CurrentUser.OpenSubKey(McNeelUpdateRegistryKey, false))
        {
          if (null == key)
            return DefaultStabilityLevel;

          var text = (string)key.GetValue(StabilityLevelString);
          if (string.IsNullOrEmpty(text))
            return DefaultStabilityLevel;

          // Spaces are removed so text such as "Release Candidate" parses as ReleaseCandidate;
          // Enum.TryParse here is case-sensitive.
          text = text.Replace(" ", "");
          StabilityLevel result = DefaultStabilityLevel;
          if (Enum.TryParse(text, out result))
          {
            // A stored Daily level is honoured only while DailyBuildsEnabled is true; otherwise
            // the default is returned instead.
            if (result == StabilityLevel.Daily && !DailyBuildsEnabled)
              return DefaultStabilityLevel;
            else
              return result;
          }
          return DefaultStabilityLevel;
        }
      }
      set
      {
        using (var key = Registry.CurrentUser.CreateSubKey(McNeelUpdateRegistryKey))
        {
          // The existence check comes first because the single-argument DeleteValue throws for a
          // missing value.
          if (value == DefaultStabilityLevel)
          {
            if (key.GetValue(StabilityLevelString) != null)
              key.DeleteValue(StabilityLevelString);
          }
          else
            key.SetValue(StabilityLevelString, value.ToString());
        }
      }
    }

    /// <summary>
    /// Opens a browser window at the update web site for Rhino.
    /// </summary>
    public static void ManualCheckForUpdates()
    {
      var info = GetRhinoVersionAndEdition();
      if (null == info)
        return;

      // Segments are joined in a fixed order: ID, edition, platform, locale, stability, version.
      // The whole URL is then lower-cased, so a locale of en-US becomes en-us.
      string update = string.Format("https://updates.example/updates/{0}/{1}/{2}/{3}/{4}/{5}",
        info.ID, info.Edition, info.Platform, info.Locale, info.StabilityLevel, info.Version);
      update = update.ToLower();

      try
      {
        // Starting a URL opens it with the default handler; a Win32Exception is raised when no
        // handler can be started.
        Process.Start(update);
      }
      catch (System.ComponentModel.Win32Exception exc)
      {
        MessageBox.Show(RhinoApp.MainWindow(), 
                        Localization.LocalizeString("Unable check for updates due to the following " +
                        "error:\n\n",
                        119) + exc.Message, 
                        Localization.LocalizeString("Manual Check For Updates Error", 120), 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
        HostUtils.ExceptionReport(exc);
      }
    }

    /// <summary>
    /// Filled by GetRhinoVersionAndEdition and passed unchanged to both the web URL and the service
    /// calls.
    /// </summary>
    class RhinoVersionAndEdition
    {
      public Guid ID;
      public Platform Platform;
      public Edition Edition;
      public CultureInfo Locale;
      public Version Version;
      public StabilityLevel StabilityLevel;
    }

    /// <summary>
    /// Helper to fill in fields defining the current Rhino editiona and version.
    /// </summary>
    /// <returns>The edition info, or null upon error.</returns>
    static RhinoVersionAndEdition GetRhinoVersionAndEdition()
    {
      var info = new RhinoVersionAndEdition();
      // The same fixed product ID goes into the web URL and into both service calls.
      info.ID = new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5");
      // The platform follows the bitness of this process, not of the operating system.
      info.Platform = Environment.Is64BitProcess ? Platform.Win64 : Platform.Win32;
      info.Edition = Edition.None;
      // RhinoVersion is null when the main module has no file version, and is passed on as null.
      info.Version = RhinoVersion;

      // Installation types without a case here leave Edition as None, and the method then
      // returns null, so no update check or update page is attempted.
      switch (RhinoApp.InstallationType)
      {
        case Installation.Beta:
        case Installation.BetaLab:
          info.Edition = Edition.WIP;
          break;
        case Installation.Commercial:
        case Installation.Educational:
        case Installation.EducationalLab:
        case Installation.NotForResale:
        case Installation.NotForResaleLab:
        case Installation.Corporate:
          info.Edition = Edition.Release;
          break;
        case Installation.Evaluation:
          info.Edition = Edition.Evaluation;
          break;
        case Installation.EvaluationTimed:
          info.Edition = Edition.EvaluationTimed;
          break;
      }

      if (info.Edition == Edition.None)
      {
        DebugTrace("IsUpdateAvaliableEx returning false; Edition == " + info.Edition.ToString());
        return null;
      }

      try
      {
        // An unknown language identifier falls back to the fixed culture 1033 instead of failing
        // the whole check.
        info.Locale = new CultureInfo(AppearanceSettings.LanguageIdentifier);
      }
      catch (CultureNotFoundException)
      {
        info.Locale = new CultureInfo(1033);
      }

      // Reading this property can also read DailyBuildsEnabled, so the registry key may be opened
      // more than once.
      info.StabilityLevel = MinimumStabilityLevel;

      return info;
    }

    /// <summary>
    /// Returns McNeelUpdate information about the current installation.
    /// </summary>
    public static ProductUpdateStatus GetUpdateStatus()
    {
      // Returns null without contacting the service when the installation type maps to no edition.
      var info = GetRhinoVersionAndEdition();
      if (null == info)
        return null;

      try
      {
        // Connect to McNeelUpdate service.
        using (ClientChannel channel = new ClientChannel())
        {
          DebugTrace("IsUpdateAvaliableEx() Connecting to McNeelUpdate service.");
          // The update service is reached on the local machine.
          channel.Create("localhost");

          // Tell McNeelUpdate that we are interested in this product.
          DebugTrace("IsUpdateAvaliableEx() calling channel.RegisterProduct()");
          // Registration is sent before the query, with the same arguments, so the service knows
          // the product before its status is asked for.
          channel.RegisterProduct(CallerId.ForCurrentUser(), 
                                  info.ID, info.Version, info.Platform,
                                  info.Edition, info.Locale, info.StabilityLevel);

          // Query the product status.
          DebugTrace("IsUpdateAvaliableEx() calling channel.GetUpdateStatus()");
          var data = channel.GetUpdateStatus(
                                  CallerId.ForCurrentUser(), info.ID, info.Version, info.Platform,
                                  info.Edition, info.Locale, info.StabilityLevel);

          // A null status leaves RhinoInstallerPath as any earlier query set it.
          if (null == data)
            return null;

          DebugTrace("IsUpdateAvaliableEx() setting RhinoInstallerPath to " + data.InstallerPath);
          // A later query overwrites this path; a null or empty path makes InstallUpdates skip the
          // install.
          RhinoInstallerPath = data.InstallerPath;

          DebugTrace(string.Format("IsUpdateAvaliableEx() received data: {0}", data.ToString()));

          DebugTrace(string.Format("IsUpdateAvaliableEx() returning {0}.", 
                                   data.IsUpdateAvailable.ToString()));

          return data;
        }
      }
      catch (Exception exception)
      {
        DebugTrace("IsUpdateAvailableEx() threw following exception:");
        HostUtils.ExceptionReport(exception);
        return null;
      }
    }

    /// <summary>
    /// Returns the number of running Rhino processes.
    /// </summary>
    public static int CountRunningRhinoProcesses()
    {
      var rhinoProcesses = new List<Process>();

      // The process name follows this process's bitness: 64-bit counts "Rhino" and 32-bit counts
      // "Rhino4". Instances with the other name are not counted, and this process counts too if
      // its name matches.
      if (Environment.Is64BitProcess)
        rhinoProcesses.AddRange(Process.GetProcessesByName("Rhino"));
      else
        rhinoProcesses.AddRange(Process.GetProcessesByName("Rhino4"));

      return rhinoProcesses.Count;
    }

    static string RhinoInstallerPath { get; set; }

    static void DebugTrace(string line)
    {
      Trace.WriteLine(line);
    }

    const string UseV5String = "UseV5";
    const string UpdateEnabledString = "Enabled";
    const string DailyBuildsEnabledString = "EnableDailyBuilds";
    const string StabilityLevelString = "StabilityLevel";

    /// <summary>
    /// Every update setting and the deprecated UseV5 value live under this HKEY_CURRENT_USER key.
    /// </summary>
    static string McNeelUpdateRegistryKey { get { return @"Software\McNeel\McNeelUpdate"; } }

    static Version RhinoVersion
    {
      get
      {
        // Modules[0] is the host process's main module, so this is the host executable's file
        // version, not this assembly's version.
        var version_info = Process.GetCurrentProcess().Modules[0].FileVersionInfo;
        if (null == version_info || null == version_info.FileVersion)
          return null;
        return new Version(version_info.FileMajorPart, version_info.FileMinorPart, 
                           version_info.FileBuildPart, version_info.FilePrivatePart);
      }
    }
  }
}
