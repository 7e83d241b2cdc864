using System;

/// <summary>The release the assembly was built from.</summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class RhinoInternalReleaseCodeAttribute : Attribute
{
  public RhinoInternalReleaseCodeAttribute(string code)
  {
    Code = code;
  }

  public string Code { get; private set; }
}
