using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

//
// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("Rhino Splash Gripper")]
[assembly: AssemblyDescription("Checks for Rhino updates")]
[assembly: AssemblyCompany("Example Corp")]
[assembly: AssemblyProduct("Rhino 4")]
[assembly: AssemblyCopyright("Copyright © 2010 - 2013 Example Corp")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("5.14.522.8390")]

[assembly: AllowPartiallyTrustedCallers]
[assembly: RhinoInternalReleaseCode("$Release: rel_606 $")]

#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif
