/*
 * Defines the licence model shared by client and service: DataContract types for a licence's
 * header and data, a ZooLicense that finds, loads, checks, saves and deletes its own file, and
 * static settings classes that read per-user registry values with fallbacks. ZooLicense builds its
 * path from ZooClientSettings, so the LicenseFolder registry value decides where every read and
 * write goes. Read tries the regular folder before the initial one and keeps only a file that
 * matches the caller's ProductId and passes IsValid; Write always targets the regular folder.
 * Failures go to Log through Trace and come back as false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Microsoft.Win32;

namespace ZooCommon
{
  public enum LicenseBuildType { Unspecified, Release, Evaluation, Beta }

  public enum LicenseNodeType { Standalone, Network }

  public enum LicenseStateType { Available, CheckedOut, LoanedOut }

  public enum UsageTrackingEnum { Daily, Weekly, Monthly }

  /// <summary>Returned as the process or installer exit code.</summary>
  public enum ExitCode { Success = 0, Failure = 1 }

  public static class Log
  {
    public static void Message(string text)
    {
      // The prefix marks these lines in a trace listener's output that is shared with other
      // components.
      Trace.WriteLine("ZooCommon: " + text);
    }
  }

  [DataContract]
  public class ZooLicenseHeader : IExtensibleDataObject
  {
    /// <summary>
    /// ExtensionData keeps members the serializer does not recognise, so a file carrying extra
    /// members keeps them after a read and a write back.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
    [DataMember] public Guid ProductId { get; set; }
    [DataMember] public Guid PluginId { get; set; }
    [DataMember] public Guid LicenseId { get; set; }
    [DataMember] public LicenseBuildType BuildType { get; set; }
    [DataMember] public int LicenseInstance { get; set; }
  }

  [DataContract]
  public class ZooLicenseData : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }
    [DataMember] public string ProductLicense { get; set; }
    [DataMember] public string SerialNumber { get; set; }
    [DataMember] public string LicenseTitle { get; set; }
    [DataMember] public int LicenseCount { get; set; }
    [DataMember] public DateTime? DateToExpire { get; set; }
    [DataMember] public string RegisteredOwner { get; set; }
    [DataMember] public string RegisteredOrganization { get; set; }
    [DataMember] public DateTime DateAdded { get; set; }
  }

  /// <summary>
  /// An installed licence: the file {ProductId}.{LicenseExtension()} in the licence folder, written
  /// and read as DataContract XML like ZooServiceConfig.
  /// </summary>
  [DataContract]
  public class ZooLicense : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }
    /// <summary>
    /// The setter is private because only Read swaps in the loaded Header; a caller sets
    /// Header.ProductId on the existing header before calling Read.
    /// </summary>
    [DataMember] public ZooLicenseHeader Header { get; private set; }
    [DataMember] public ZooLicenseData Data { get; private set; }
    [DataMember] public string Owner { get; set; }
    [DataMember] public LicenseNodeType NodeType { get; set; }

    /// <summary>
    /// DataContractSerializer does not run constructors, so a loaded object lacking Header or Data
    /// holds null there; Read checks Header and replaces a null Data.
    /// </summary>
    public ZooLicense()
    {
      Header = new ZooLicenseHeader();
      Data = new ZooLicenseData();
    }

    string FileName(bool initialLicense)
    {
      // For a ProductId g this gives <folder>\g.lic, or <folder>\Initial\g.lic for an initial
      // licence; the GUID appears in its default hyphenated form.
      return Path.Combine(ZooClientSettings.LicenseFolder(initialLicense), Header.ProductId + "." + ZooClientSettings.LicenseExtension());
    }

    /// <summary>Loads the licence of Header.ProductId, from the licence folder, else the initial one.</summary>
    public bool Read()
    {
      // The regular folder is tried first, so an installed licence wins over the initial one; a
      // missing, unreadable, mismatched or invalid file falls through to the next folder.
      foreach (bool initial in new[] { false, true })
      {
        string path = FileName(initial);
        if (!FileExists(path))
          continue;
        try
        {
          using (var reader = XmlDictionaryReader.CreateTextReader(File.ReadAllBytes(path), new XmlDictionaryReaderQuotas()))
          {
            // The second argument makes ReadObject check that the root element carries the
            // ZooLicense contract name, so other DataContract XML fails here.
            var license = (ZooLicense)new DataContractSerializer(typeof(ZooLicense)).ReadObject(reader, true);
            // The ProductId check rejects a file copied or renamed under another product's name.
            if (license == null || license.Header == null || license.Header.ProductId != Header.ProductId || !license.IsValid())
              continue;
            Header = license.Header;
            Data = license.Data ?? new ZooLicenseData();
            Owner = license.Owner;
            NodeType = license.NodeType;
            return true;
          }
        }
        catch (Exception ex)
        {
          // After logging, the loop goes on to the initial folder, so a corrupt regular file does
          // not hide a good initial one.
          Log.Message("ZooLicense.Read failed; " + ex.Message);
        }
      }
      return false;
    }

    public bool Write()
    {
      try
      {
        string path = FileName(false);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // FileMode.Create truncates an existing licence, so the new XML replaces it completely.
        using (var fs = new FileStream(path, FileMode.Create))
          new DataContractSerializer(typeof(ZooLicense)).WriteObject(fs, this);
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("ZooLicense.Write failed; " + ex.Message);
        return false;
      }
    }

    public bool IsValid()
    {
      if (Header.ProductId == Guid.Empty || Header.PluginId == Guid.Empty || Header.LicenseId == Guid.Empty)
        return false;
      // Enum.IsDefined catches integers that are not enum members, such as a BuildType stored as
      // 7.
      if (!Enum.IsDefined(typeof(LicenseBuildType), Header.BuildType) || !Enum.IsDefined(typeof(LicenseNodeType), NodeType))
        return false;
      if (string.IsNullOrEmpty(Owner))
        return false;
      // Network licences need only the ids, defined enums and an owner; standalone ones also need
      // their licence text, serial, title and a count of at least one.
      if (NodeType == LicenseNodeType.Standalone)
      {
        if (string.IsNullOrEmpty(Data.ProductLicense) || string.IsNullOrEmpty(Data.SerialNumber) || string.IsNullOrEmpty(Data.LicenseTitle))
          return false;
        if (Data.LicenseCount < 1)
          return false;
      }
      return true;
    }

    public static bool FileExists(string path)
    {
      return File.Exists(path);
    }

    public static bool Delete(string path)
    {
      try
      {
        File.Delete(path);
        // File.Delete does not throw for a missing file, so deleting an absent licence also
        // returns true.
        return !File.Exists(path);
      }
      catch (Exception ex)
      {
        Log.Message("ZooLicense.Delete failed; " + ex.Message);
        return false;
      }
    }
  }

  /// <summary>Client-side licence settings, kept in HKCU\Software\TelteRa\Zoo.</summary>
  public static class ZooClientSettings
  {
    const string KeyPath = "Software\\TelteRa\\Zoo";

    /// <summary>
    /// A missing key, missing value, non-string value such as a DWORD, or empty string all give
    /// defaultValue; it is internal so the service settings can reuse it with their own key.
    /// </summary>
    internal static string Value(string keyPath, string name, string defaultValue)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
      {
        string value = key == null ? null : key.GetValue(name) as string;
        return string.IsNullOrEmpty(value) ? defaultValue : value;
      }
    }

    public static string RegisteredOwner()
    {
      return Value(KeyPath, "RegisteredOwner", Environment.UserName);
    }

    public static string RegisteredOrganization()
    {
      return Value(KeyPath, "RegisteredOrganization", string.Empty);
    }

    public static bool WriteZooServerKey(string server)
    {
      try
      {
        // CreateSubKey opens the key, or creates it when absent, before the value is written.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
          key.SetValue("ZooServer", server);
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("WriteZooServerKey failed; " + ex.Message);
        return false;
      }
    }

    /// <summary>The folder of installed licences, or of the licences an installer placed first.</summary>
    public static string LicenseFolder(bool initialLicense)
    {
      // Without a registry value this is a Zoo\Licenses folder under the user's local application
      // data; the initial licences sit in its Initial subfolder.
      string folder = Value(KeyPath, "LicenseFolder",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelteRa", "Zoo", "Licenses"));
      return initialLicense ? Path.Combine(folder, "Initial") : folder;
    }

    public static string LicenseExtension()
    {
      return "lic";
    }

    public static string LocalHostName()
    {
      return Value(KeyPath, "LocalHostName", string.Empty);
    }
  }

  /// <summary>Licence-server settings, kept in HKCU\Software\TelteRa\Zoo\Service.</summary>
  public static class ZooServiceSettings
  {
    const string KeyPath = "Software\\TelteRa\\Zoo\\Service";

    public static string DefaultLicenseClients()
    {
      // Without a registry value the default is "*".
      return ZooClientSettings.Value(KeyPath, "DefaultLicenseClients", "*");
    }

    public static string RegisteredOwner()
    {
      return ZooClientSettings.Value(KeyPath, "RegisteredOwner", Environment.UserName);
    }

    public static string RegisteredOrganization()
    {
      return ZooClientSettings.Value(KeyPath, "RegisteredOrganization", string.Empty);
    }

    public static string UsageFolder()
    {
      return ZooClientSettings.Value(KeyPath, "UsageFolder",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelteRa", "Zoo", "Usage"));
    }

    /// <summary>
    /// Both extensions come without a leading dot; FileName adds the dot for licences.
    /// </summary>
    public static string UsageExtension
    {
      get { return "usage"; }
    }
  }
}
