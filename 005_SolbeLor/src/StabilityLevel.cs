using System;

namespace SolbeLor
{
  /// <summary>
  /// Higher numbers mean more stable builds, from Trunk = 50 to Stable = 300; Unknown = 0 is the
  /// default of an unset field.
  /// </summary>
  [Serializable]
  public enum StabilityLevel
  {
    Unknown = 0,

    /// <summary>
    /// As fresh as Mountain Dew, but not for the faint of heart.
    /// </summary>
    Trunk = 50,

    /// <summary>
    /// Daily build for insiders.
    /// </summary>
    Daily = 100,

    /// <summary>
    /// Quality build for early adopters.
    /// </summary>
    Weekly = 125,

    /// <summary>
    /// Milestone build between the weekly builds and the release candidates.
    /// </summary>
    Milestone = 150,

    /// <summary>
    /// About as stable as you can get before release.
    /// </summary>
    ReleaseCandidate = 200,

    /// <summary>
    /// Stable for everyone
    /// </summary>
    Stable = 300
  }
}
