/*
 * Identifies the calling user to the update service. ForCurrentUser fills a new instance with the
 * per-user identifier and email from the registry, and the user and computer names from the
 * environment. The identifier is created and saved to the registry when none can be parsed there.
 * HashKey, Clone and ToString only read the four properties.
 */
using Microsoft.Win32;
using System;
using System.Text;

namespace SolbeLor
{
  [Serializable]
  public
  class CallerId : ICloneable
  {
    public static CallerId ForCurrentUser()
    {
      CallerId cid = new CallerId();
      cid.Initialize();
      return cid;
    }

    /// <summary>
    /// If the registry key cannot be opened or created, UserId and UserEmail keep their defaults
    /// but the names are still filled.
    /// </summary>
    void Initialize()
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\"))
      {
        if (null == key)
          return;
        string uid_hex = key.GetValue("uid") as string;
        if (!string.IsNullOrWhiteSpace(uid_hex))
        {
          Guid gid;
          if (Guid.TryParse(uid_hex, out gid))
            UserId = gid;
        }
        // Reached with Guid.Empty both when "uid" is missing and when it fails to parse, so either
        // case writes a new value.
        if(UserId == Guid.Empty)
        {
          UserId = Guid.NewGuid();
          key.SetValue("uid", UserId.ToString());
        }
        UserEmail = key.GetValue("email") as string;
      }
      UserName = Environment.UserName;
      {
        // When a domain name exists the result is domain\machine; otherwise it is just the machine
        // name.
        string domain = Environment.UserDomainName;
        if (!string.IsNullOrWhiteSpace(domain))
          ComputerName = domain + "\\" + Environment.MachineName;
        else
          ComputerName = Environment.MachineName;
      }
    }

    /// <summary>
    /// An identifier that is unique for the current user and
    /// its specific machine.
    /// </summary>
    public Guid UserId { get; set; }
    public string UserEmail { get; set; }
    public string UserName { get; set; }
    public string ComputerName { get; set; }

    /// <summary>
    /// Joins the four values without separators and lowercases the result. A null email or name
    /// adds nothing, so different splits of the same characters give the same key.
    /// </summary>
    public string HashKey
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(UserId.ToString());
        sb.Append(UserEmail);
        sb.Append(UserName);
        sb.Append(ComputerName);
        return sb.ToString().ToLowerInvariant();
      }
    }

    public object Clone()
    {
      CallerId copy = new CallerId
      {
        ComputerName = this.ComputerName,
        UserEmail = this.UserEmail,
        UserId = this.UserId,
        UserName = this.UserName,
      };
      return copy;
    }

    /// <summary>
    /// Lists the identifier and, when non-empty, the email, each followed by ", ", so the result
    /// always ends in ", ".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("UserID: ").Append(UserId).Append(", ");

      if (!string.IsNullOrEmpty(UserEmail))
        sb.Append("UserEmail: ").Append(UserEmail).Append(", ");

      return sb.ToString();
    }
  }
}
