/*
 * Checks the update service through a ClientChannel from ServiceFixture.Connect.
 * ServiceFixture.Serve places each feed and installer at its URL before the product is registered.
 * The helpers register a product or read its status with one fixed installed version, edition,
 * locale and stability, and they gather the event log as "Level Message" strings. Checks and
 * downloads finish later, so most tests poll with ServiceFixture.WaitFor. WhileServerIsDown swaps
 * the process-wide default proxy, so any step that must see the server unreachable has to run
 * inside its action.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ICSharpCode.SharpZipLib.Zip;
using SolbeLor;
using Xunit;

namespace Tests
{
  public class DorriMexTests
  {
    /// <summary>
    /// Register and Status both pass these values, so a status read finds the registration only
    /// when the product id and platform match as well.
    /// </summary>
    static readonly CultureInfo Locale = new CultureInfo("en-US");
    static readonly Version Installed = new Version(5, 0, 0, 0);

    /// <summary>
    /// Builds the URL from the product id, the platform name in lower case (Win64 gives win64) and
    /// fixed release, en-us and stable segments. These segments line up with Edition.Release,
    /// Locale and StabilityLevel.Stable in Register.
    /// </summary>
    static string FeedUrl(Guid id, Platform platform = Platform.Win64)
    {
      return "http://store.vendor.example/updates/" + id + "/release/" + platform.ToString().ToLowerInvariant() + "/en-us/stable/feed.xml";
    }

    /// <summary>The product's feed naming the version, and its installer, on the stand-in server.</summary>
    static void ServeUpdate(Guid id, string version, Platform platform = Platform.Win64)
    {
      string installer = "http://downloads.example/" + id + "/setup.msi";
      // The feed holds only Version and DownloadUrl. The installer body is the text that the
      // download test later reads back from the cached file.
      ServiceFixture.Serve(FeedUrl(id, platform), "<ProductVersionDescription><Version>" + version + "</Version><DownloadUrl>" + installer + "</DownloadUrl></ProductVersionDescription>");
      ServiceFixture.Serve(installer, "installer bytes");
    }

    static void Register(ClientChannel channel, Guid id, Platform platform = Platform.Win64)
    {
      channel.RegisterProduct(CallerId.ForCurrentUser(), id, Installed, platform, Edition.Release, Locale, StabilityLevel.Stable);
    }

    static ProductUpdateStatus Status(ClientChannel channel, Guid id, Platform platform = Platform.Win64)
    {
      return channel.GetUpdateStatus(CallerId.ForCurrentUser(), id, Installed, platform, Edition.Release, Locale, StabilityLevel.Stable);
    }

    /// <summary>Runs the action with the stand-in server out of reach: a proxy port that nothing listens on.</summary>
    static void WhileServerIsDown(Action action)
    {
      // Binding to port 0 lets the system choose a free loopback port. Stopping the listener at
      // once leaves nothing listening there, so every request sent through the proxy fails to
      // connect.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      // The old proxy is kept so the finally block can put it back even when an assertion inside
      // the action throws.
      IWebProxy proxy = WebRequest.DefaultWebProxy;
      WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
      try
      {
        action();
      }
      finally
      {
        WebRequest.DefaultWebProxy = proxy;
      }
    }

    static string[] Messages(ClientChannel channel)
    {
      return channel.GetEventLogs().Select(l => l.LogLevel + " " + l.Message).ToArray();
    }

    [Fact]
    public void ServiceStartsAnswersAndStops()
    {
      using (var channel = ServiceFixture.Connect())
      {
        channel.Echo("hello");
        Assert.Equal(new Version(5, 1, 0, 0), channel.GetServiceVersion());
      }
    }

    [Fact]
    public void EventLogLinesCarryLevelHostAndCaller()
    {
      using (var channel = ServiceFixture.Connect())
      {
        Guid id = Guid.NewGuid();
        Register(channel, id);
        // The line is found by its exact text with First, which throws if the service wrote no
        // such line.
        EventLogLine line = channel.GetEventLogs().First(l => l.Message == "Service Starting");
        Assert.Equal(LogLevel.Success, line.LogLevel);
        Assert.Equal(new Version(5, 1, 0, 0), line.ServiceVersion);
        Assert.NotEqual(Guid.Empty, line.HostId);
        Assert.Equal(CallerId.ForCurrentUser().UserId, line.UserId);
        // A message with braces of its own is kept, and an argument is set in one pair of braces.
        Assert.Contains("Debug Registered product {" + id + "} {5.0.0.0}", Messages(channel));
        // An exception whose text holds a brace is logged whole.
        DorriMex.Log.Exception(new InvalidDataException("Unexpected '{' in feed.xml"));
        Assert.Contains(Messages(channel), m => m.StartsWith("Exception") && m.Contains("Exception: System.IO.InvalidDataException") && m.Contains("Unexpected '{' in feed.xml"));
      }
    }

    [Fact]
    public void RegisteredProductIsDownloadedUntilItsUpdateIsAvailable()
    {
      Guid id = Guid.NewGuid();
      ServeUpdate(id, "5.1.2.3");
      using (var channel = ServiceFixture.Connect())
      {
        // The status is read before registration and gives NotChecked rather than an error for a
        // product the service does not know yet.
        Assert.Equal("NotChecked", Status(channel, id).LastCheckResult);
        Register(channel, id);
        // The check runs after RegisterProduct returns, so the test polls until IsUpdateAvailable
        // turns true.
        Assert.True(ServiceFixture.WaitFor(() => Status(channel, id).IsUpdateAvailable));
        ProductUpdateStatus status = Status(channel, id);
        Assert.Equal(new Version(5, 1, 2, 3), status.AvailableVersion);
        // The installer lands under CacheRoot, then the id without dashes ("N" format), then the
        // version text, then the file name taken from the download URL.
        Assert.Equal(Path.Combine(ServiceFixture.CacheRoot, id.ToString("N"), "5.1.2.3", "setup.msi"), status.InstallerPath);
        Assert.Equal("installer bytes", File.ReadAllText(status.InstallerPath));
      }
    }

    [Fact]
    public void UnreachableServerIsRetriedUntilTheDownloadSucceeds()
    {
      Guid id = Guid.NewGuid();
      ServeUpdate(id, "5.1.2.3");
      using (var channel = ServiceFixture.Connect())
      {
        WhileServerIsDown(() =>
        {
          Register(channel, id);
          // The wait stays inside the action so the proxy is still unreachable when WaitingToRetry
          // is recorded. After the proxy is restored, the retry must succeed with no second
          // registration.
          Assert.True(ServiceFixture.WaitFor(() => Status(channel, id).LastCheckResult == "WaitingToRetry"));
        });
        Assert.True(ServiceFixture.WaitFor(() => Status(channel, id).IsUpdateAvailable));
      }
    }

    [Fact]
    public void EachPlatformOfAProductGetsItsOwnFeed()
    {
      Guid id = Guid.NewGuid();
      // Each platform is given a different version, so each AvailableVersion shows that its status
      // came from its own feed URL.
      ServeUpdate(id, "5.2.9.0", Platform.Win32);
      ServeUpdate(id, "5.3.7.0", Platform.Win64);
      using (var channel = ServiceFixture.Connect())
      {
        Register(channel, id, Platform.Win32);
        Register(channel, id, Platform.Win64);
        Assert.True(ServiceFixture.WaitFor(() => Status(channel, id, Platform.Win32).IsUpdateAvailable && Status(channel, id, Platform.Win64).IsUpdateAvailable));
        Assert.Equal(new Version(5, 2, 9, 0), Status(channel, id, Platform.Win32).AvailableVersion);
        Assert.Equal(new Version(5, 3, 7, 0), Status(channel, id, Platform.Win64).AvailableVersion);
      }
    }

    [Fact]
    public void ProductWithoutAnInstalledVersionGetsTheUpdate()
    {
      // The splash registers no version when the host's file has none: the pass must not end there.
      Guid id = Guid.NewGuid();
      ServeUpdate(id, "5.2.0.0");
      using (var channel = ServiceFixture.Connect())
      {
        // Installed is null here in both the registration and the status query, so the two still
        // match.
        channel.RegisterProduct(CallerId.ForCurrentUser(), id, null, Platform.Win64, Edition.Release, Locale, StabilityLevel.Stable);
        Assert.True(ServiceFixture.WaitFor(() => channel.GetUpdateStatus(CallerId.ForCurrentUser(), id, null, Platform.Win64, Edition.Release, Locale, StabilityLevel.Stable).IsUpdateAvailable));
      }
    }

    [Fact]
    public void CurrentVersionAndMissingFeedLeaveNoUpdate()
    {
      Guid current = Guid.NewGuid(), missing = Guid.NewGuid();
      ServiceFixture.Serve(FeedUrl(current), "<ProductVersionDescription><Version>5.0.0.0</Version><DownloadUrl>http://downloads.example/x/setup.msi</DownloadUrl></ProductVersionDescription>");
      using (var channel = ServiceFixture.Connect())
      {
        Register(channel, current);
        Register(channel, missing);
        // The current product ends at Downloaded while IsUpdateAvailable stays false, so
        // Downloaded on its own does not mean a newer version exists.
        Assert.True(ServiceFixture.WaitFor(() => Status(channel, current).LastCheckResult == "Downloaded" && Status(channel, missing).LastCheckResult == "FileNotFound"));
        // The warning shows the feed URL inside braces, because the logger wraps each argument in
        // one pair.
        Assert.True(ServiceFixture.WaitFor(() => Messages(channel).Any(m => m.StartsWith("Warning Remote file not found for '{" + FeedUrl(missing)))));
        Assert.False(Status(channel, current).IsUpdateAvailable);
        Assert.False(Status(channel, missing).IsUpdateAvailable);
        // Only the newest line that mentions the download timer is checked, so an earlier active
        // state does not matter. Once no product is left downloading, that line must say inactive.
        Assert.True(ServiceFixture.WaitFor(() => Messages(channel).Last(m => m.Contains("download timer")).Contains("inactive")));
      }
    }

    [Fact]
    public void IdleLoopKeepsTheTwoNewestVersionFolders()
    {
      Guid id = Guid.NewGuid();
      string product = Path.Combine(ServiceFixture.CacheRoot, id.ToString("N"));
      // Folders 5.1 to 5.4 get last-write times one to four hours ahead, so 5.3 and 5.4 are the
      // newest both by time and by name.
      for (int i = 1; i <= 4; i++)
      {
        Directory.CreateDirectory(Path.Combine(product, "5." + i));
        Directory.SetLastWriteTimeUtc(Path.Combine(product, "5." + i), DateTime.UtcNow.AddHours(i));
      }
      using (var channel = ServiceFixture.Connect())
      {
        Register(channel, id);   // no feed on the server: the loop goes idle and cleans up
        // Cleanup finishes after Register returns, so the test first waits for the count to reach
        // 2 and then checks which names are left.
        Assert.True(ServiceFixture.WaitFor(() => Directory.GetDirectories(product).Length == 2));
        // The names are sorted before comparing because GetDirectories does not promise an order.
        Assert.Equal(new[] { "5.3", "5.4" }, Directory.GetDirectories(product).Select(Path.GetFileName).OrderBy(n => n));
      }
    }

    [Fact]
    public void DownloadFileCachesUntilExpiry()
    {
      string url = "http://store.vendor.example/bits_cache/" + Guid.NewGuid();
      ServiceFixture.Serve(url, "first");
      using (var channel = ServiceFixture.Connect())
      {
        // With a two-second lifetime, the call made inside that time still returns the cached
        // "first" even though the server now serves "second". After the 2.5-second sleep the entry
        // has expired and is fetched again.
        string path = channel.DownloadFile(url, TimeSpan.FromSeconds(2));
        Assert.StartsWith(ServiceFixture.CacheRoot, path);
        Assert.Equal("first", File.ReadAllText(path));
        ServiceFixture.Serve(url, "second");
        Assert.Equal("first", File.ReadAllText(channel.DownloadFile(url, TimeSpan.FromSeconds(2))));
        System.Threading.Thread.Sleep(2500);
        Assert.Equal("second", File.ReadAllText(channel.DownloadFile(url, TimeSpan.FromSeconds(2))));
        // A URL that the server does not serve gives null, not a path or an exception.
        Assert.Null(channel.DownloadFile(url + "-missing", TimeSpan.FromSeconds(2)));
      }
    }

    /// <summary>
    /// Reads the first entry of the zip uploaded to that URL as text. Both upload tests expect the
    /// log to be that entry.
    /// </summary>
    static string UnzipUpload(string url)
    {
      using (var zip = new ZipFile(ServiceFixture.Uploaded(url)))
      using (var reader = new StreamReader(zip.GetInputStream(zip[0])))
        return reader.ReadToEnd();
    }

    [Fact]
    public void AnalyticsLogIsUploadedAtMostOncePerInterval()
    {
      const string url = "http://uploads.example/errorreporting/analyticslog.zip";
      ServiceFixture.RegisterAnalyticsSource();
      string value = Guid.NewGuid().ToString();
      // The random Name value identifies this test's entry among any others. The nested dictionary
      // checks that nesting is kept as a nested JSON object.
      Analytics.LogEvent("Launch", new System.Collections.Generic.Dictionary<string, object> { { "Name", value }, { "Screen", new System.Collections.Generic.Dictionary<string, object> { { "Width", 800 } } } });
      using (var channel = ServiceFixture.Connect())
      {
        // A failed upload keeps its entries for the next one.
        WhileServerIsDown(() =>
        {
          channel.UploadAnalyticsLog(ServiceFixture.AnalyticsSource);
          // The worker-thread exception in the log shows that an upload was tried and failed while
          // the proxy was unreachable.
          Assert.True(ServiceFixture.WaitFor(() => Messages(channel).Any(m => m.Contains("_ExportAndUploadAnalyticsLog Worker Thread Exception")), 10));
        });
        // For up to 10 seconds the test asks for an upload again and then waits two seconds for a
        // file holding this test's value. A request that does not upload at once is simply
        // repeated.
        Assert.True(ServiceFixture.WaitFor(() =>
        {
          channel.UploadAnalyticsLog(ServiceFixture.AnalyticsSource);
          return ServiceFixture.WaitFor(() => File.Exists(ServiceFixture.Uploaded(url)) && UnzipUpload(url).Contains(value), 2);
        }, 10));
        string json = UnzipUpload(url);
        Assert.StartsWith("{\"AnalyticsData\":[", json);
        Assert.Contains("{\"UxEvent\":\"Launch\",\"Data\":{", json);
        // Name and the nested Screen object come first, followed by the TimeUtc field.
        Assert.Contains("\"Name\":\"" + value + "\",\"Screen\":{\"Width\":800},\"TimeUtc\":", json);

        // After a successful upload the file is deleted and another upload is requested. One
        // second later no new file may exist, since the interval has not yet passed.
        File.Delete(ServiceFixture.Uploaded(url));
        channel.UploadAnalyticsLog(ServiceFixture.AnalyticsSource);
        System.Threading.Thread.Sleep(1000);
        Assert.False(File.Exists(ServiceFixture.Uploaded(url)));
      }
    }

    [Fact]
    public void ServiceLogIsUploadedAsCsv()
    {
      const string url = "http://uploads.example/errorreporting/servicelog.zip";
      using (var channel = ServiceFixture.Connect())
      {
        // Uses the same retry pattern as the analytics upload: request, wait up to two seconds for
        // the file, and repeat for up to 10 seconds.
        Assert.True(ServiceFixture.WaitFor(() =>
        {
          channel.UploadEventLog();
          return ServiceFixture.WaitFor(() => File.Exists(ServiceFixture.Uploaded(url)), 2);
        }, 10));
        string csv = UnzipUpload(url);
        Assert.StartsWith("Timestamp,EventType,Message,Version,HostId,UserId,UserEmail", csv);
        // The service version appears as a CSV field between commas, so the Version column is
        // filled in.
        Assert.Contains(",5.1.0.0,", csv);
      }
    }
  }
}
