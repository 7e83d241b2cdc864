using System;

namespace SolbeLor
{
  /// <summary>
  /// Platform flags combine to provide information about the complete platform.
  /// </summary>
  [Serializable]
  [Flags]
  public enum Platform
  {
    /// <summary>
    /// No specific platform specified.
    /// </summary>
    None = 0,
    /// <summary>
    /// (Window) 32-bit
    /// </summary>
    Win32 = 1, // windows 32-bit
    /// <summary>
    /// (Windows) 64-bit
    /// </summary>
    Win64 = 2, // windows 64-bit
    /// <summary>
    /// (Mac) 32-bit
    /// </summary>
    Mac32 = 4, // mac osx 32-bit
    /// <summary>
    /// (Mac) 64-bit
    /// </summary>
    Mac64 = 8, // mac osx 64-bit
    /// <summary>
    /// (Windows) 32-bit or 64-bit
    /// </summary>
    WinAny = (Win32 | Win64), // all 32-bit or 64-bit platforms
    /// <summary>
    /// (Mac) 32-bit or 64-bit
    /// </summary>
    MacAny = (Mac32 | Mac64), // all 32-bit or 64-bit platforms
    /// <summary>
    /// WinAny or MacAny
    /// </summary>
    Any = (WinAny | MacAny) // any platform
  }
}
