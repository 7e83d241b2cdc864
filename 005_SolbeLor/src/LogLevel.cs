using System;

namespace SolbeLor
{
  /// <summary>
  /// Values are ordered by increasing verbosity, from None = 1 to Debug = 6, so a threshold compare
  /// of the form level &lt;= setting selects what is logged.
  /// </summary>
  [Serializable]
  public enum LogLevel
  {
    /// <summary>
    /// Please, never be Unknown.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Logging turned off.
    /// </summary>
    None = 1,

    /// <summary>
    /// An exception occurred that is potentially fatal to the application. 
    /// It does not mean the sky fell, but it means the sky may fall. Also use this
    /// in situations where the unusual is encountered, but the service can continue to run.
    /// </summary>
    Exception = 2,

    /// <summary>
    /// This was just about it for the 1.x service. The code didn't log errors, because
    /// sometimes a service tries to do something that fails, but isn't a big deal. E.g.
    /// It's OK that some library properties don't have thumbnails that can be extracted.
    /// </summary>
    Error = 3,

    /// <summary>
    /// Something not quite a Error, but the admin of the service should know about.
    /// </summary>
    Warning = 4,

    /// <summary>
    /// An identifiable work-flow path has completed successfully. Mostly used to debug.
    /// </summary>
    Success = 5,

    /// <summary>
    /// Log information that is mostly used in development debugging. Not needed for
    /// production systems.
    /// </summary>
    Debug = 6
  }
}
