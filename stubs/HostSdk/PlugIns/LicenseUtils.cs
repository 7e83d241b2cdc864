// Stand-in of the host's licence manager: the host's licence list, held in memory. Every call that
// needs the licence server (check in, check out, convert, the licence options) is refused, and the
// store answers unpaid: no licence changes state here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.PlugIns
{
  public enum LicenseType { Standalone, Network, NetworkLoanedOut, NetworkCheckedOut }

  public enum LicenseBuildType { Unspecified, Release, Evaluation, Beta }

  public class LicenseStatus
  {
    public Guid ProductId { get; set; }
    public LicenseBuildType BuildType { get; set; }
    public string LicenseTitle { get; set; }
    public string SerialNumber { get; set; }
    public LicenseType LicenseType { get; set; }
    public DateTime? CheckOutExpirationDate { get; set; }
    public System.Drawing.Icon ProductIcon { get; set; }
  }

  public static class LicenseUtils
  {
    /// <summary>The licences the host knows; the host part fills it.</summary>
    public static readonly List<LicenseStatus> Licenses = new List<LicenseStatus>();

    public static LicenseStatus[] GetLicenseStatus()
    {
      return Licenses.ToArray();
    }

    public static LicenseStatus GetOneLicenseStatus(Guid productId)
    {
      return Licenses.FirstOrDefault(l => l.ProductId == productId);
    }

    public static bool ConvertLicense(Guid productId) { return Refused("convert", productId); }
    public static bool CheckInLicense(Guid productId) { return Refused("check in", productId); }
    public static bool CheckOutLicense(Guid productId) { return Refused("check out", productId); }

    public static bool LicenseOptionsHandler(Guid productId, string productTitle, bool standAlone)
    {
      return Refused("licence options", productId);
    }

    /// <summary>The store: nothing is bought.</summary>
    public static void ShowBuyLicenseUi(Guid productId)
    {
      RhinoApp.WriteLine("Store: no purchase for " + productId);
    }

    static bool Refused(string what, Guid productId)
    {
      RhinoApp.WriteLine("Licence server refused to " + what + " " + productId);
      return false;
    }
  }
}
