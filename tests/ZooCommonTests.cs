/*
 * Tests the licence installer against a scratch licence folder that is named in the current user's
 * registry, checking its 0 or 1 return codes and the .lic file on disk. Standalone and network
 * licences take argument arrays of different lengths. The config tests write a file, read it back,
 * check the clamping and check the period in usage-tracking file names.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using ZooCommon;

namespace Tests
{
  public class ZooCommonTests
  {
    readonly string m_folder = Path.Combine(Path.GetTempPath(), "zoo-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// xUnit builds a new instance for each test, so each test points the registry value at its own
    /// fresh folder before it runs.
    /// </summary>
    public ZooCommonTests()
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\Zoo"))
        key.SetValue("LicenseFolder", m_folder);
    }

    [Fact]
    public void StandaloneLicenseIsInstalledQueriedAndUninstalled()
    {
      string id = Guid.NewGuid().ToString();
      Assert.Equal(0, ZooLicenseInstaller.InstallLicense(new[] { id, "KEY-1", "SN-1", "Title", "Release", "", "", "3" }));
      // The query still matches when the build type differs in case, so this match ignores case.
      Assert.Equal(1, ZooLicenseInstaller.IsInstalled(id, "release"));
      Assert.Equal(0, ZooLicenseInstaller.IsInstalled(id, "Beta"));
      Assert.Equal(0, ZooLicenseInstaller.UninstallLicense(id));
      Assert.Equal(0, ZooLicenseInstaller.IsInstalled(id, "Release"));
      Assert.False(File.Exists(Path.Combine(m_folder, id + ".lic")));
    }

    [Fact]
    public void NetworkLicenseStoresItsServer()
    {
      string id = Guid.NewGuid().ToString();
      // A three-element array installs a network licence, and its third element is stored as the
      // server value in the registry.
      Assert.Equal(0, ZooLicenseInstaller.InstallLicense(new[] { id, "Evaluation", "zoo.example.local" }));
      Assert.Equal(1, ZooLicenseInstaller.IsInstalled(id, "Evaluation"));
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\TelteRa\\Zoo"))
        Assert.Equal("zoo.example.local", key.GetValue("ZooServer"));
    }

    [Theory]
    [InlineData("", "Release", "1")]      // empty licence key
    [InlineData("KEY", "Nightly", "1")]   // unknown build type
    [InlineData("KEY", "Release", "0")]   // no seat
    public void BadArgumentsFailAndInstallNothing(string key, string buildType, string count)
    {
      string id = Guid.NewGuid().ToString();
      Assert.Equal(1, ZooLicenseInstaller.InstallLicense(new[] { id, key, "SN", "Title", buildType, "", "", count }));
      Assert.False(File.Exists(Path.Combine(m_folder, id + ".lic")));
    }

    [Fact]
    public void BadArgumentCountsAndIdsFail()
    {
      Assert.Equal(1, ZooLicenseInstaller.InstallLicense(new[] { Guid.NewGuid().ToString() }));
      // An id of Guid.Empty is refused.
      Assert.Equal(1, ZooLicenseInstaller.InstallLicense(new[] { Guid.Empty.ToString(), "Release" }));
      Assert.Equal(1, ZooLicenseInstaller.InstallLicense(new[] { "not-a-guid", "K", "S", "T", "Release" }));
      Assert.Equal(0, ZooLicenseInstaller.IsInstalled("not-a-guid", "Release"));
    }

    [Fact]
    public void ServiceConfigRoundTripsWithClamping()
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
      var config = new ZooServiceConfig { LicenseCheckOutEnabled = true, LicenseCheckOutInterval = 500, RecoveryAttempts = 2, UsageTrackingType = UsageTrackingEnum.Monthly };
      config.ValidLicenseClients.Add("client-b");
      Assert.True(config.Write(file));

      var read = new ZooServiceConfig();
      Assert.True(read.Read(file));
      Assert.True(read.LicenseCheckOutEnabled);
      // The written interval of 500 comes back as the maximum and the 2 recovery attempts as the
      // minimum, so the values are clamped on the round trip.
      Assert.Equal(ZooServiceConfig.MAX_CHECKOUT_INTERVAL, read.LicenseCheckOutInterval);
      Assert.Equal(ZooServiceConfig.MIN_RECOVERY_ATTEMPTS, read.RecoveryAttempts);
      Assert.Equal(UsageTrackingEnum.Monthly, read.UsageTrackingType);
      Assert.Equal(new[] { "*", "client-b" }, read.ValidLicenseClients);

      // Modify copies the clients: a second Modify from the same source keeps them.
      var copy = new ZooServiceConfig();
      copy.Modify(read);
      copy.Modify(read);
      // After two copies the source still has both clients and the copy has two, not four, so
      // Modify replaces the list rather than appending to it.
      Assert.Equal(2, read.ValidLicenseClients.Count);
      Assert.Equal(2, copy.ValidLicenseClients.Count);
    }

    [Fact]
    public void UsageTrackingFileNamesThePeriod()
    {
      var config = new ZooServiceConfig();
      DateTime now = DateTime.Now;
      config.UsageTrackingType = UsageTrackingEnum.Daily;
      Assert.EndsWith(now.ToString("yyyyMMdd") + ".usage", config.UsageTrackingFile());
      config.UsageTrackingType = UsageTrackingEnum.Monthly;
      // Monthly names carry day 01 of the current month.
      Assert.EndsWith(now.ToString("yyyyMM") + "01.usage", config.UsageTrackingFile());
      config.UsageTrackingType = UsageTrackingEnum.Weekly;
      // Weekly names carry the most recent Sunday, found by stepping back DayOfWeek days, which is
      // 0 on a Sunday.
      Assert.EndsWith(now.AddDays(-(int)now.DayOfWeek).ToString("yyyyMMdd") + ".usage", config.UsageTrackingFile());
    }
  }
}
