using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using SolbeLor;

namespace DorriMex
{
  /// <summary>A product a client registered: its update feed and its download folder.</summary>
  class Product
  {
    public Guid ProductId { get; set; }
    public Version InstalledVersion { get; set; }
    public Platform Platform { get; set; }
    public Edition Edition { get; set; }
    public CultureInfo Locale { get; set; }
    public StabilityLevel StabilityLevel { get; set; }

    /// <summary>The feed on the app-store host, e.g. http://host/updates/&lt;id&gt;/release/win64/en-us/stable/feed.xml.</summary>
    public string UpdateUrl
    {
      get
      {
        return string.Format("http://{0}/updates/{1}/{2}/{3}/{4}/{5}/feed.xml", Program.Settings.AppStoreHostname,
          ProductId, Edition, Platform, Locale.Name, StabilityLevel).ToLowerInvariant();
      }
    }

    /// <summary>DownloadCacheRoot\&lt;productId:N&gt;, the folder Cleanup prunes.</summary>
    public string DownloadDirectory
    {
      get { return Path.Combine(Globals.DownloadManager.DownloadCacheRoot, ProductId.ToString("N")); }
    }

    public string LocalFilePath
    {
      get { return Path.Combine(DownloadDirectory, string.Format("feed-{0}-{1}-{2}-{3}.xml", Edition, Platform, Locale.Name, StabilityLevel).ToLowerInvariant()); }
    }

    /// <summary>Where DownloadLoop puts the installer a feed names.</summary>
    public string InstallerPath(ProductVersionDescription version)
    {
      return Path.Combine(DownloadDirectory, version.Version.ToString(), Path.GetFileName(version.DownloadUrl));
    }
  }

  /// <summary>The products registered by clients, one per feed.</summary>
  static class ProductCollection
  {
    static readonly List<Product> m_products = new List<Product>();

    /// <summary>Adds the product, or replaces the one with the same feed (a newer installed version).</summary>
    public static void Register(Product product)
    {
      lock (m_products)
      {
        m_products.RemoveAll(p => p.UpdateUrl == product.UpdateUrl);
        m_products.Add(product);
      }
    }

    /// <summary>A snapshot: the download loop enumerates it while clients register.</summary>
    public static IEnumerable<Product> UniqueProducts
    {
      get
      {
        lock (m_products)
          return m_products.ToArray();
      }
    }
  }

  /// <summary>
  /// A product feed: &lt;ProductVersionDescription&gt; with &lt;Version&gt;, &lt;DownloadUrl&gt; and an
  /// optional &lt;Rollback&gt;true&lt;/Rollback&gt;.
  /// </summary>
  class ProductVersionDescription
  {
    public Version Version { get; set; }
    public string DownloadUrl { get; set; }
    public bool Rollback { get; set; }

    /// <summary>null when the file is missing or not a feed.</summary>
    public static ProductVersionDescription Load(string path)
    {
      try
      {
        var doc = new XmlDocument();
        doc.Load(path);
        XmlElement root = doc.DocumentElement;
        var rollback = root["Rollback"];
        return new ProductVersionDescription
        {
          Version = Version.Parse(root["Version"].InnerText.Trim()),
          DownloadUrl = root["DownloadUrl"].InnerText.Trim(),
          Rollback = rollback != null && bool.Parse(rollback.InnerText.Trim())
        };
      }
      catch (Exception ex)
      {
        Log.Warning("Unable to read product feed '{0}': {1}", path, ex.Message);
        return null;
      }
    }
  }
}
