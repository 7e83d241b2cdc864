/*
 * Creates, checks and removes per-product license files, and defines the data-contract types for
 * license status, license users, plugin headers and service settings. ZooLicenseInstaller turns
 * string arguments into a ZooLicense with header and data filled in, validates it and saves it
 * through ZooLicense.Write; checking goes through ZooLicense.Read, and removal deletes the
 * matching file from two license folders. ZooLicenseStatus and ZooLicenseUser record who holds a
 * license and when its check-out ends. ZooServiceConfig keeps service settings under a
 * per-instance lock, with one lazily created shared instance, and saves or loads them as
 * DataContract XML, bounding numeric values on the way in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Runtime.Serialization;
using ZooCommon;

namespace ZooCommon
{
  /// <summary>
  /// Entry points that map plain string arguments onto ZooLicense objects; each install method
  /// reports Success only when the license is built, passes IsValid and is written.
  /// </summary>
  public static class ZooLicenseInstaller
  {
    /// <summary>
    /// Returns 1 only when the product id parses as a Guid, the build type names a LicenseBuildType
    /// (case-insensitive), Read succeeds and the build type read back equals the requested one;
    /// every other outcome returns 0.
    /// </summary>
    public static int IsInstalled(string strProductId, string strBuildType)
    {
      ZooLicense license = new ZooLicense();

      Guid productId;
      if (!Guid.TryParse(strProductId, out productId))
      {
        return 0;
      }

      // Read is called with only the product id set on the header, and the build type is compared
      // afterwards against what Read left in the header.
      license.Header.ProductId = productId;

      LicenseBuildType build;
      if (!Enum.TryParse<LicenseBuildType>(strBuildType, true, out build))
      {
        return 0;
      }

      if (!license.Read())
      {
        return 0;
      }

      if (build != license.Header.BuildType)
      {
        return 0;
      }

      return 1;
    }

    /// <summary>
    /// Chooses the install kind from the argument count: 2 or 3 mean a network license (product id,
    /// build type, optional server), and 5 to 9 mean a standalone license with optional owner,
    /// organization, count and expiry appended in that order. For example {id, build, server} calls
    /// the three-argument network overload. Counts 0, 1, 4 and above 9 do nothing and return the
    /// Failure code.
    /// </summary>
    public static int InstallLicense(string[] args)
    {
      ExitCode exit_code = ExitCode.Failure;
      switch (args.Length)
      {
        case 2:
          exit_code = InstallNetworkLicense(args[0], args[1]);
        break;
        case 3:
          exit_code = InstallNetworkLicense(args[0], args[1], args[2]);
        break;
        case 5:
          exit_code = InstallStandaloneLicense(args[0], args[1], args[2], args[3], args[4]);
        break;
        case 6:
          exit_code = InstallStandaloneLicense(args[0], args[1], args[2], args[3], args[4], args[5]);
        break;
        case 7:
          exit_code = InstallStandaloneLicense(args[0], args[1], args[2], args[3], args[4], args[5], args[6]);
        break;
        case 8:
          exit_code = InstallStandaloneLicense(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
        break;
        case 9:
          exit_code = InstallStandaloneLicense(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]);
        break;
        case 0:
        case 1:
        default:
        break;
      }
      return (int)exit_code;
    }

    /// <summary>
    /// Passes empty owner and organization, which the full overload later replaces with the
    /// ZooClientSettings values.
    /// </summary>
    public static ExitCode InstallStandaloneLicense(string strProductId, string strProductLicense, string strSerialNumber, string strLicenseTitle, string strBuildType)
    {
      return InstallStandaloneLicense(strProductId, strProductLicense, strSerialNumber, strLicenseTitle, strBuildType, string.Empty, string.Empty);
    }

    public static ExitCode InstallStandaloneLicense(string strProductId, string strProductLicense, string strSerialNumber, string strLicenseTitle, string strBuildType, string strRegisteredOwner)
    {
      return InstallStandaloneLicense(strProductId, strProductLicense, strSerialNumber, strLicenseTitle, strBuildType, strRegisteredOwner, string.Empty);
    }

    /// <summary>
    /// Supplies "1" as the license count and an empty expiry, so shorter calls install a single
    /// license with no expiration.
    /// </summary>
    public static ExitCode InstallStandaloneLicense(string strProductId, string strProductLicense, string strSerialNumber, string strLicenseTitle, string strBuildType, string strRegisteredOwner, string strRegisteredOrganization)
    {
      return InstallStandaloneLicense(strProductId, strProductLicense, strSerialNumber, strLicenseTitle, strBuildType, strRegisteredOwner, strRegisteredOrganization, "1", string.Empty);
    }

    /// <summary>
    /// An empty expiration string means the license gets no expiry date.
    /// </summary>
    public static ExitCode InstallStandaloneLicense(string strProductId, string strProductLicense, string strSerialNumber, string strLicenseTitle, string strBuildType, string strRegisteredOwner, string strRegisteredOrganization, string strLicenseCount)
    {
        return InstallStandaloneLicense(strProductId, strProductLicense, strSerialNumber, strLicenseTitle, strBuildType, strRegisteredOwner, strRegisteredOrganization, strLicenseCount, string.Empty);
    }

    /// <summary>
    /// Null, empty and whitespace-only values all become "" and anything else is trimmed, so the
    /// later IsNullOrEmpty checks also reject blank input and never see null.
    /// </summary>
    private static string CleanString(string value)
    {
      return string.IsNullOrWhiteSpace(value) ? "" : value.Trim();
    }

    /// <summary>
    /// Normalizes every argument, rejects the required ones when blank, fills a missing owner or
    /// organization from client settings, bounds the count, parses an optional expiry, then builds
    /// a standalone license with a fresh LicenseId and writes it. Each early rejection is logged
    /// and returns Failure.
    /// </summary>
    public static ExitCode InstallStandaloneLicense(string strProductId, string strProductLicense, string strSerialNumber, string strLicenseTitle, string strBuildType, 
      string strRegisteredOwner, string strRegisteredOrganization, string strLicenseCount, string strExpiratonDate)
    {
      ExitCode exit_code = ExitCode.Failure;

      strProductId = CleanString(strProductId);
      strProductLicense = CleanString(strProductLicense);
      strSerialNumber = CleanString(strSerialNumber);
      strLicenseTitle = CleanString(strLicenseTitle);
      strBuildType = CleanString(strBuildType);
      strLicenseCount = CleanString(strLicenseCount);
      strExpiratonDate = CleanString(strExpiratonDate);
      strRegisteredOwner = CleanString(strRegisteredOwner);
      strRegisteredOrganization = CleanString(strRegisteredOrganization);

      if (string.IsNullOrEmpty(strProductId))
      {
        Log.Message("InstallStandaloneLicense failed; empty ProductID");
        return exit_code;
      }
      if (string.IsNullOrEmpty(strProductLicense))
      {
        Log.Message("InstallStandaloneLicense failed; empty ProductLicense");
        return exit_code;
      }
      if (string.IsNullOrEmpty(strSerialNumber))
      {
        Log.Message("InstallStandaloneLicense failed; empty SerialNumber");
        return exit_code;
      }
      if (string.IsNullOrEmpty(strLicenseTitle))
      {
        Log.Message("InstallStandaloneLicense failed; empty LicenseTitle");
        return exit_code;
      }
      if (string.IsNullOrEmpty(strBuildType))
      {
        Log.Message("InstallStandaloneLicense failed; empty BuildType");
        return exit_code;
      }

      Guid productId;
      if (Guid.TryParse(strProductId, out productId) && productId.Equals(Guid.Empty))
      {
        Log.Message("InstallStandaloneLicense failed; empty ProductId");
        return exit_code;
      }

      LicenseBuildType build;
      // Names match case-insensitively; Enum.TryParse also accepts numeric strings.
      if (!Enum.TryParse<LicenseBuildType>(strBuildType, true, out build))
      {
        Log.Message("InstallStandaloneLicense failed; empty buildType");
        return exit_code;
      }

      // A blank owner or organization falls back to the registered values held by
      // ZooClientSettings.
      if (string.IsNullOrEmpty(strRegisteredOwner))
      {
        strRegisteredOwner = ZooClientSettings.RegisteredOwner();
      }

      if (string.IsNullOrEmpty(strRegisteredOrganization))
      {
        strRegisteredOrganization = ZooClientSettings.RegisteredOrganization();
      }

      // The count starts at 1 and a parsed value is bounded: -5 becomes 1, 250 becomes 100, while
      // 0 and 7 stay as they are.
      int license_count = 1;
      if (!string.IsNullOrEmpty(strLicenseCount))
      {
        if (int.TryParse(strLicenseCount, out license_count))
        {
          if (license_count < 0)
          {
            license_count = 1;
          }
          if (license_count > 100)
          {
            license_count = 100;
          }
        }
      }

      Log.Message(string.Format("InstallStandaloneLicense: LicenseCount = {0}", license_count));

      // The expiry stays null when absent or unparseable; DateTime.TryParse uses the current
      // culture, so which date formats are accepted depends on the machine's culture settings.
      DateTime? date_to_expire = null;
      DateTime expiry_date;
      if (!string.IsNullOrEmpty(strExpiratonDate))
      {
        if (DateTime.TryParse(strExpiratonDate, out expiry_date))
        {
          date_to_expire = expiry_date;
          Log.Message(string.Format("InstallStandaloneLicense: ExpirationDate = {0}", date_to_expire));
        }
      }

      try
      {
        // The nested Header and Data initializers set properties on the objects ZooLicense already
        // holds rather than replacing them; every install gets a new LicenseId, instance 0, this
        // machine's host name as owner and a UTC DateAdded.
        ZooLicense license = new ZooLicense
        {
          Owner = LocalHostOrMachineName(),
          NodeType = LicenseNodeType.Standalone,
          Header =
          {
            PluginId = AssemblyGuid(),
            LicenseId = Guid.NewGuid(),
            ProductId = productId,
            BuildType = build,
            LicenseInstance = 0
          },
          Data =
          {
            ProductLicense = strProductLicense,
            SerialNumber = strSerialNumber,
            LicenseTitle = strLicenseTitle,
            LicenseCount = license_count,
            DateToExpire = date_to_expire,
            RegisteredOwner = strRegisteredOwner,
            RegisteredOrganization = strRegisteredOrganization,
            DateAdded = DateTime.UtcNow
          }
        };

        // Write is attempted only after IsValid passes; a failed Write leaves Failure without a
        // log message, unlike the IsValid branch.
        if (license.IsValid())
        {
          if (license.Write())
          {
            exit_code = ExitCode.Success;
          }
        }
        else
        {
          Log.Message("InstallStandaloneLicense failed; license.IsValid() returned false");
        }
      }
      catch
      { }

      return exit_code;
    }

    /// <summary>
    /// With no server name, no server key is written.
    /// </summary>
    public static ExitCode InstallNetworkLicense(string strProductId, string strBuildType)
    {
      return InstallNetworkLicense(strProductId, strBuildType, string.Empty);
    }

    /// <summary>
    /// Arguments must be non-null because they are trimmed directly, so a null throws here instead
    /// of returning Failure. Only the header is filled in for a network license; no Data fields are
    /// set.
    /// </summary>
    public static ExitCode InstallNetworkLicense(string strProductId, string strBuildType, string strServer)
    {
      ExitCode exit_code = ExitCode.Failure;

      strProductId = strProductId.Trim();
      strBuildType = strBuildType.Trim();
      strServer = strServer.Trim();

      if (string.IsNullOrEmpty(strProductId))
      {
        return exit_code;
      }

      Guid productId;
      if (Guid.TryParse(strProductId, out productId) && productId.Equals(Guid.Empty))
      {
        return exit_code;
      }

      LicenseBuildType build;
      if (!Enum.TryParse<LicenseBuildType>(strBuildType, true, out build))
      {
        return exit_code;
      }

      try
      {
        ZooLicense license = new ZooLicense
        {
          Owner = LocalHostOrMachineName(),
          NodeType = LicenseNodeType.Network,
          Header =
          {
            PluginId = AssemblyGuid(),
            LicenseId = Guid.NewGuid(),
            ProductId = productId,
            BuildType = build,
            LicenseInstance = 0
          }
        };
        if (license.IsValid())
        {
          if (license.Write())
          {
            exit_code = ExitCode.Success;
          }
        }
      }
      catch
      { }

      // The server key is written only after the license was written and only when a server name
      // was given; if writing the key fails the result becomes Failure even though the license
      // file is already in place.
      if (exit_code != ExitCode.Failure)
      {
        if (!string.IsNullOrEmpty(strServer))
        {
          bool success = ZooClientSettings.WriteZooServerKey(strServer);
          if (!success)
          {
            exit_code = ExitCode.Failure;
          }
        }
      }

      return exit_code;
    }

    /// <summary>
    /// Looks for "&lt;folder&gt;\&lt;productId&gt;.&lt;extension&gt;" in LicenseFolder(true) and
    /// then LicenseFolder(false) and deletes each file found. The result is Success when every file
    /// found was deleted: one file found and deleted gives 1 == 1, no files at all gives 0 == 0,
    /// and a found file that fails to delete gives Failure. A null id throws at Trim.
    /// </summary>
    public static int UninstallLicense(string strProductId)
    {
      ExitCode exit_code = ExitCode.Failure;

      strProductId = strProductId.Trim();

      if (string.IsNullOrEmpty(strProductId))
      {
        return (int)exit_code;
      }

      int license_paths = 0;
      int deleted_paths = 0;

      for (int e = 0; e < 2; e++)
      {
        bool initial_license = (e == 0);

        string license_folder = ZooClientSettings.LicenseFolder(initial_license);
        // The path is joined with a backslash, so a Windows-style separator is assumed.
        string license_path = string.Format("{0}\\{1}.{2}", license_folder, strProductId, ZooClientSettings.LicenseExtension());

        if (ZooLicense.FileExists(license_path))
        {
          license_paths++;
          if (ZooLicense.Delete(license_path))
          {
            deleted_paths++;
          }
        }
      }

      exit_code = (license_paths == deleted_paths) ? ExitCode.Success : ExitCode.Failure;
      return (int)exit_code;
    }
    
    /// <summary>
    /// Uses the GuidAttribute value of the assembly containing this code when it has one, otherwise
    /// the built-in string; new Guid throws FormatException for an attribute value that is not a
    /// Guid, and the install methods catch that as Failure.
    /// </summary>
    public static Guid AssemblyGuid()
    {
      string strGuid = "9cb13afc-74ac-4df2-9189-4d04d03aa6bb";

      object[] attr = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
      if (attr.Any()) strGuid = ((System.Runtime.InteropServices.GuidAttribute)(attr.First())).Value;

      return new Guid(strGuid);
    }

    /// <summary>
    /// Prefers the host name configured in ZooClientSettings and falls back to
    /// Environment.MachineName when that is null or empty.
    /// </summary>
    public static string LocalHostOrMachineName()
    {
      string strHost = ZooClientSettings.LocalHostName();
      if (string.IsNullOrEmpty(strHost))
      {
        strHost = System.Environment.MachineName;
      }
      return strHost;
    }

    /// <summary>
    /// Simple name of the assembly containing this code.
    /// </summary>
    public static string AssemblyName()
    {
      return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
    }

    public static string AssemblyCopyright()
    {
      string strName = "Copyright (c) 2011, Example Software Company";

      object[] attr = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
      if (attr.Any()) strName = ((System.Reflection.AssemblyCopyrightAttribute)(attr.First())).Copyright;

      return strName;
    }
  }

#region ZooLicenseStatus

  /// <summary>
  /// State, holder, sessions and timing of one license; through IExtensibleDataObject, members a
  /// newer contract adds are kept in ExtensionData and written back on serialization.
  /// </summary>
  [DataContract]
  public class ZooLicenseStatus : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public LicenseStateType StateType { get; set; }

    [DataMember]
    public ZooLicenseUser User { get; set; }

    [DataMember]
    public Dictionary<int, int> Sessions { get; set; }

    [DataMember]
    public DateTime? DateAssigned { get; set; }

    [DataMember]
    public DateTime? DateUpdated { get; set; }

    /// <summary>
    /// Compared against DateTime.UtcNow, so it is read as a UTC time.
    /// </summary>
    [DataMember]
    public DateTime? DateToExpireCheckOut { get; set; }

    /// <summary>
    /// User and Sessions must exist before Initialize, which calls User.Initialize and
    /// Sessions.Clear on them.
    /// </summary>
    public ZooLicenseStatus()
    {
      User = new ZooLicenseUser();
      Sessions = new Dictionary<int, int>();
      Initialize();
    }

    /// <summary>
    /// Starts from the Available defaults; a null or invalid source leaves those defaults in place.
    /// </summary>
    public ZooLicenseStatus(ZooLicenseStatus src)
    {
      User = new ZooLicenseUser();
      Sessions = new Dictionary<int, int>();
      Initialize();
      Create(src);
    }

    /// <summary>
    /// Copies only from a source that passes IsValid and otherwise returns false with this object
    /// unchanged. The user is copied field by field into the existing User, and only when the
    /// source user is itself valid; Sessions is copied into a new dictionary, so later changes to
    /// either object do not reach the other.
    /// </summary>
    public bool Create(ZooLicenseStatus src)
    {
      if (src != null && src.IsValid())
      {
        StateType = src.StateType;
        User.Create(src.User);
        Sessions = new Dictionary<int, int>(src.Sessions);
        DateAssigned = src.DateAssigned;
        DateUpdated = src.DateUpdated;
        DateToExpireCheckOut = src.DateToExpireCheckOut;
        return true;
      }
      return false;
    }

    public void Initialize()
    {
      StateType = LicenseStateType.Available;
      User.Initialize();
      Sessions.Clear();
      DateAssigned = null;
      DateUpdated = null;
      DateToExpireCheckOut = null;
    }

    /// <summary>
    /// StateType must be a defined enum value. Available needs nothing more; any other state also
    /// needs a valid user and both DateAssigned and DateUpdated set. For example, CheckedOut with a
    /// valid user but DateUpdated null is invalid. DateToExpireCheckOut is never required.
    /// </summary>
    public bool IsValid()
    {
      bool is_valid = false;
      try
      {
        is_valid = Enum.IsDefined(typeof(LicenseStateType), StateType);
        if (is_valid && LicenseStateType.Available != StateType)
        {
          is_valid = User.IsValid();
          if (is_valid) is_valid = DateAssigned.HasValue;
          if (is_valid) is_valid = DateUpdated.HasValue;
        }
      }
      catch
      {
        is_valid = false;
      }
      return is_valid;
    }

    /// <summary>
    /// Unlike the two methods below, this does not call IsValid; it is true only for CheckedOut
    /// with an expiry date.
    /// </summary>
    public bool CheckOutExpires()
    {
      if (LicenseStateType.CheckedOut == StateType)
      {
        return DateToExpireCheckOut.HasValue;
      }
      return false;
    }

    /// <summary>
    /// Expired means the expiry is strictly earlier than the current UTC time; a check-out without
    /// an expiry date never reports expired.
    /// </summary>
    public bool IsCheckOutExpired()
    {
      if (IsValid())
      {
        if (LicenseStateType.CheckedOut == StateType)
        {
          if (DateToExpireCheckOut.HasValue)
          {
            return (System.DateTime.Compare(DateToExpireCheckOut.Value, System.DateTime.UtcNow) < 0);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// TimeSpan.Days truncates toward zero: 36 hours left gives 1, 12 hours past gives 0 and 36
    /// hours past gives -1. remainingDays is left untouched whenever the method returns false.
    /// </summary>
    public bool DaysToCheckOutExpire(ref int remainingDays)
    {
      if (IsValid())
      {
        if (LicenseStateType.CheckedOut == StateType)
        {
          if (DateToExpireCheckOut.HasValue)
          {
            TimeSpan timeSpan = DateToExpireCheckOut.Value - System.DateTime.UtcNow;
            remainingDays = timeSpan.Days;
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Display text; LoanedOut shows as "In Use", and values outside the three named states show as
    /// "Available".
    /// </summary>
    public string LicenseStateString
    {
      get
      {
        string status = string.Empty;
        switch (StateType)
        {
          case LicenseStateType.CheckedOut:
          status = "Checked Out";
          break;
          case LicenseStateType.LoanedOut:
          status = "In Use";
          break;
          case LicenseStateType.Available:
          default:
          status = "Available";
          break;
        }
        return status;
      }
    }
  }

  #endregion

  #region ZooLicenseUser

  /// <summary>
  /// Identifies a license holder by user name, host name and process id.
  /// </summary>
  [DataContract]
  public class ZooLicenseUser : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public string UserName { get; set; }

    [DataMember]
    public string HostName { get; set; }

    [DataMember]
    public int ProcessId { get; set; }
    
    public ZooLicenseUser()
    {
      Initialize();
    }

    public ZooLicenseUser(ZooLicenseUser src)
    {
      Initialize();
      Create(src);
    }

    /// <summary>
    /// Copies only from a valid source; otherwise returns false and keeps the current values.
    /// </summary>
    public bool Create(ZooLicenseUser src)
    {
      if (src != null && src.IsValid())
      {
        UserName = src.UserName;
        HostName = src.HostName;
        ProcessId = src.ProcessId;
        return true;
      }
      return false;
    }
    
    public void Initialize()
    {
      UserName = string.Empty;
      HostName = string.Empty;
      ProcessId = 0;
    }

    /// <summary>
    /// All three fields are required: an empty name or host, or process id 0, is invalid, while a
    /// negative process id passes.
    /// </summary>
    public bool IsValid()
    {
      bool is_valid = false;
      try
      {
        is_valid = !string.IsNullOrEmpty(UserName);
        if (is_valid) is_valid = !string.IsNullOrEmpty(HostName);
        if (is_valid) is_valid = (0 != ProcessId);
      }
      catch
      {
        is_valid = false;
      }
      return is_valid;
    }

    /// <summary>
    /// User and host are compared case-insensitively and ProcessId is ignored, so the same user on
    /// the same host in two processes counts as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool isEqual = (null != obj);
      if (isEqual)
      {
        ZooLicenseUser user = (obj as ZooLicenseUser);
        isEqual = (null != user);
        if (isEqual) isEqual = UserName.Equals(user.UserName, StringComparison.OrdinalIgnoreCase);
        if (isEqual) isEqual = HostName.Equals(user.HostName, StringComparison.OrdinalIgnoreCase);
      }
      return isEqual;
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Joins the fields with dots and formats the process id with the invariant culture, e.g.
    /// "u1.h1.42".
    /// </summary>
    public override string ToString()
    {
      return UserName + "." + HostName + "." + ProcessId.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
  }

#endregion

  #region ZooPluginHeader

  /// <summary>
  /// Identifies a plugin by its id, product title and file path.
  /// </summary>
  [DataContract]
  public class ZooPluginHeader : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public Guid ZooPluginId { get; set; }

    [DataMember]
    public string ProductTitle { get; set; }

    [DataMember]
    public string PluginPath { get; set; }

    public ZooPluginHeader()
    {
      Initialize();
    }

    public void Initialize()
    {
      ZooPluginId = Guid.Empty;
      ProductTitle = string.Empty;
      PluginPath = string.Empty;
    }

    /// <summary>
    /// The plugin file must also exist on disk, so the same header can be valid on one machine and
    /// invalid on another.
    /// </summary>
    public bool IsValid()
    {
      bool is_valid = false;
      try
      {
        is_valid = !ZooPluginId.Equals(Guid.Empty);
        if (is_valid) is_valid = !string.IsNullOrEmpty(ProductTitle);
        if (is_valid) is_valid = !string.IsNullOrEmpty(PluginPath);
        if (is_valid) is_valid = File.Exists(PluginPath);
      }
      catch
      {
        is_valid = false;
      }
      return is_valid;
    }

    /// <summary>
    /// All three fields must match; the title and path are compared case-insensitively.
    /// </summary>
    public override bool Equals(Object obj)
    {
      bool isEqual = (null != obj);
      if (isEqual)
      {
        ZooPluginHeader data = (obj as ZooPluginHeader);
        isEqual = (null != data);
        if (isEqual) isEqual = ZooPluginId.Equals(data.ZooPluginId);
        if (isEqual) isEqual = ProductTitle.Equals(data.ProductTitle, StringComparison.OrdinalIgnoreCase);
        if (isEqual) isEqual = PluginPath.Equals(data.PluginPath, StringComparison.OrdinalIgnoreCase);
      }
      return isEqual;
    }

    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Prints the id and title separated by a space; the path is left out.
    /// </summary>
    public override string ToString()
    {
      return ZooPluginId.ToString() + " " + ProductTitle;
    }
  }

#endregion
  
#region ZooServiceConfig

  /// <summary>
  /// Service-wide settings; reads and changes of one instance go through its lock, and the instance
  /// can be saved to and loaded from an XML file.
  /// </summary>
  [DataContract]
  public class ZooServiceConfig : IExtensibleDataObject
  {
    /// <summary>
    /// Inclusive bounds that Modify applies to LicenseCheckOutInterval and RecoveryAttempts; they
    /// are writable static fields, so changing them changes later clamping.
    /// </summary>
    public static int MIN_CHECKOUT_INTERVAL = 1;
    public static int MAX_CHECKOUT_INTERVAL = 365;
    public static int MAX_EDU_CHECKOUT_INTERVAL = 30;

    public static int MIN_RECOVERY_ATTEMPTS = 5;
    public static int MAX_RECOVERY_ATTEMPTS = 60;

    /// <summary>
    /// DataContractSerializer does not run constructors, so an instance it creates has a null lock
    /// object; this is why each locking method creates one when it is missing.
    /// </summary>
    object m_locker;

    /// <summary>
    /// Shared instance created on the first read of TheServiceConfig.
    /// </summary>
    private static ZooServiceConfig m_service_config;

    public ExtensionDataObject ExtensionData { get; set; }
    
    [DataMember]
    public bool LicenseCheckOutEnabled { get; set; }
    [DataMember]
    public bool LicenseCheckOutLimited { get; set; }  // limited length check-out
    [DataMember]
    public int LicenseCheckOutInterval { get; set; }  // max days until check-out expires
    [DataMember]
    public int RecoveryAttempts { get; set; }

    [DataMember]
    public bool UsageTrackingEnabled { get; set; }    // Usage tracking enabled
    [DataMember]
    public UsageTrackingEnum UsageTrackingType { get; set; }

    [DataMember]
    public List<string> ValidLicenseClients { get; set; }

    [DataMember]
    public string RegisteredOwner { get; set; }

    [DataMember]
    public string RegisteredOrganization { get; set; }
    
    public static ZooServiceConfig TheServiceConfig
    {
      get
      {
        if (m_service_config == null)
        {
          m_service_config = new ZooServiceConfig();
        }
        return m_service_config;
      }
    }

    /// <summary>
    /// The list must exist before Initialize, which clears it and adds to it.
    /// </summary>
    public ZooServiceConfig()
    {
      ValidLicenseClients = new List<string>();

      m_locker = new object();

      Initialize();
    }

    /// <summary>
    /// Defaults: check-out off but limited to 30 days, 15 recovery attempts, weekly usage tracking
    /// turned off, and a client list holding only the default entry from ZooServiceSettings. These
    /// defaults are set directly, without clamping.
    /// </summary>
    public void Initialize()
    {
      if (m_locker == null)
      {
        m_locker = new object();
      }

      lock (m_locker)
      {
        LicenseCheckOutEnabled = false;
        LicenseCheckOutLimited = true;
        LicenseCheckOutInterval = 30;
        RecoveryAttempts = 15;
        UsageTrackingEnabled = false;
        UsageTrackingType = UsageTrackingEnum.Weekly;

        ValidLicenseClients.Clear();
        ValidLicenseClients.Add(ZooServiceSettings.DefaultLicenseClients());
        RegisteredOwner = ZooServiceSettings.RegisteredOwner();
        RegisteredOrganization = ZooServiceSettings.RegisteredOrganization();
      }
    }

    /// <summary>
    /// Takes a snapshot under the lock so callers get consistent values without holding it. The new
    /// instance's constructor runs Initialize first, which calls ZooServiceSettings, and then the
    /// fields are overwritten; the client list is copied into a new list and a null list stays
    /// null.
    /// </summary>
    public ZooServiceConfig Duplicate()
    {
      if (m_locker == null)
      {
        m_locker = new object();
      }

      ZooServiceConfig config;
      lock (m_locker)
      {
        // create a copy to return instead of a reference
        config = new ZooServiceConfig();
        config.LicenseCheckOutEnabled = this.LicenseCheckOutEnabled;
        config.LicenseCheckOutLimited = this.LicenseCheckOutLimited;
        config.LicenseCheckOutInterval = this.LicenseCheckOutInterval;
        config.RecoveryAttempts = this.RecoveryAttempts;
        config.UsageTrackingEnabled = this.UsageTrackingEnabled;
        config.UsageTrackingType = UsageTrackingType;
        config.ValidLicenseClients = (this.ValidLicenseClients != null) ? new List<string>(this.ValidLicenseClients) : null;
        config.RegisteredOwner = this.RegisteredOwner;
        config.RegisteredOrganization = this.RegisteredOrganization;
      }

      return config;
    }

    /// <summary>
    /// Copies from config under this instance's lock only. Interval and attempts are clamped: an
    /// interval of 0 becomes 1 and 400 becomes 365; 3 attempts become 5 and 100 become 60.
    /// </summary>
    public void Modify(ZooServiceConfig config)
    {
      if (m_locker == null)
      {
        m_locker = new object();
      }

      lock (m_locker)
      {
        LicenseCheckOutEnabled = config.LicenseCheckOutEnabled;
        LicenseCheckOutLimited = config.LicenseCheckOutLimited;
        LicenseCheckOutInterval = Clamp(config.LicenseCheckOutInterval, MIN_CHECKOUT_INTERVAL, MAX_CHECKOUT_INTERVAL);
        RecoveryAttempts = Clamp(config.RecoveryAttempts, MIN_RECOVERY_ATTEMPTS, MAX_RECOVERY_ATTEMPTS);
        UsageTrackingEnabled = config.UsageTrackingEnabled;
        UsageTrackingType = config.UsageTrackingType;
        // With a null list in config, the list ends up empty rather than null.
        ValidLicenseClients.Clear();
        if (config.ValidLicenseClients != null)
        {
          ValidLicenseClients = new List<string>(config.ValidLicenseClients);
        }
        RegisteredOwner = config.RegisteredOwner;
        RegisteredOrganization = config.RegisteredOrganization;
      }
    }

    public bool IsValidLicenseUser(ZooLicenseUser user)
    {
      bool isValid = true;

      return isValid;
    }

    /// <summary>
    /// Builds the usage file path for the current period from local time: daily uses today's date,
    /// monthly uses the year and month followed by 01, and weekly (and any other value) steps back
    /// to that week's Sunday, e.g. a Wednesday (DayOfWeek 3) goes back 3 days. Only the date part
    /// appears in the name.
    /// </summary>
    public string UsageTrackingFile()
    {
      string usage_folder = ZooServiceSettings.UsageFolder();
      string usage_ext = ZooServiceSettings.UsageExtension;
      string strPath = string.Empty;

      DateTime usage_date = System.DateTime.Now;
      switch(UsageTrackingType)
      {
        case UsageTrackingEnum.Daily:
        strPath = string.Format("{0}\\{1}.{2}", usage_folder, usage_date.ToString("yyyyMMdd"), usage_ext);
        break;
        case UsageTrackingEnum.Monthly:
        strPath = string.Format("{0}\\{1}01.{2}", usage_folder, usage_date.ToString("yyyyMM"), usage_ext);
        break;
        case UsageTrackingEnum.Weekly:
        default:
        int day_of_week = (int)usage_date.DayOfWeek;
        if (day_of_week > 0)
        {
          TimeSpan ts = new TimeSpan(day_of_week, 0, 0, 0);
          usage_date -= ts;
        }
        strPath = string.Format("{0}\\{1}.{2}", usage_folder, usage_date.ToString("yyyyMMdd"), usage_ext);
        break;
      }

      return strPath;
    }

    /// <summary>
    /// Serializes a Duplicate snapshot, so the lock is held only while copying and not during file
    /// I/O. FileMode.Create truncates an existing file before serialization, so a serialization
    /// error leaves an empty file and returns false.
    /// </summary>
    public bool Write(string filename)
    {
      if (string.IsNullOrEmpty(filename))
      {
        return false;
      }

      bool success = false;
      try
      {
        using (var fs = new FileStream(filename, FileMode.Create))
        {
          ZooServiceConfig config = Duplicate();

          MemoryStream memoryStream = new MemoryStream();

          DataContractSerializer ser = new DataContractSerializer(typeof(ZooServiceConfig));
          ser.WriteObject(memoryStream, config);

          memoryStream.WriteTo(fs);

          fs.Flush();
          fs.Close();

          success = true;
        }
      }
      catch (Exception ex)
      {
        string errmsg = ex.Message;
      }

      return success;
    }

    /// <summary>
    /// A missing file or any read or parse error returns false and leaves the settings unchanged;
    /// on success the values go through Modify, so clamping applies and this existing instance is
    /// updated in place.
    /// </summary>
    public bool Read(string filename)
    {
      if (!File.Exists(filename))
      {
        return false;
      }

      bool success = false;
      try
      {
        using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
          MemoryStream memoryStream = new MemoryStream();
          // SetLength sizes the buffer returned by GetBuffer to the file length, and the position
          // stays at 0, so the reader starts at the first byte.
          memoryStream.SetLength(fs.Length);
          fs.Read(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
          memoryStream.Flush();
          fs.Close();

          // The default reader quotas limit things such as string length and nesting depth; input
          // beyond them throws and Read returns false. ReadObject with true requires the root
          // element to match the ZooServiceConfig contract name.
          var reader = XmlDictionaryReader.CreateTextReader(memoryStream, new XmlDictionaryReaderQuotas());
          DataContractSerializer ser = new DataContractSerializer(typeof(ZooServiceConfig));
          ZooServiceConfig config = (ZooServiceConfig)ser.ReadObject(reader, true);
          reader.Close();

          if (config != null)
          {
            Modify(config);
            success = true;
          }
        }
      }
      catch (Exception ex)
      {
        string errmsg = ex.Message;
      }

      return success;
    }

    /// <summary>
    /// Inclusive bounds, assuming L is at most H: Clamp(0, 1, 365) is 1, Clamp(400, 1, 365) is 365
    /// and Clamp(30, 1, 365) is 30.
    /// </summary>
    private int Clamp(int V, int L, int H)
    {
      if (V < L)
      {
        return L;
      }
      if (V > H)
      {
        return H;
      }
      return V;
    }
  }

#endregion
}
