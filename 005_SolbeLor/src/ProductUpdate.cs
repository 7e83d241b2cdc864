/*
 * Data contract for one available update, holding its version and installer path, with a ToString
 * for logs.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace SolbeLor
{
  [DataContract]
  public class ProductUpdate
  {
    [DataMember]
    public string InstallerPath { get; set; }
    [DataMember]
    public Version Version { get; set; }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Version must be set because its ToString is called directly; a null InstallerPath just
      // appends nothing.
      sb.Append("Version='").Append(Version.ToString()).Append("', ");
      sb.Append("InstallerPath='").Append(InstallerPath).Append("'");
      return sb.ToString();
    }
  }
}
