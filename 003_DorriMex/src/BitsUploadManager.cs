using System.IO;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;

namespace DorriMex
{
  /// <summary>Zips a file and uploads the zip with an HTTP POST; any failure throws.</summary>
  class BitsUploadManager
  {
    public void ZipAndUploadFile(string sourceFile, string zipPath, string uploadUrl)
    {
      if (File.Exists(zipPath))
        File.Delete(zipPath);
      using (ZipFile zip = ZipFile.Create(zipPath))
      {
        zip.BeginUpdate();
        zip.Add(sourceFile, Path.GetFileName(sourceFile));
        zip.CommitUpdate();
      }
      using (var client = new WebClient())
        client.UploadData(uploadUrl, "POST", File.ReadAllBytes(zipPath));
    }
  }
}
