using System;
using System.Runtime.InteropServices;
using RMA.OpenNURBS;

namespace export_xaml
{
  /// <summary>
  /// Test command that builds a cylinder and meshes it at a coarse density, to reproduce a crash in
  /// the host's cylinder meshing.
  /// </summary>
  public class TestCrashExportXAML : RMA.Rhino.MRhinoTestCommand
  {
    public TestCrashExportXAML()
    {
      // Exception handling is turned off so that a failure inside the meshing call is not caught
      // by the command wrapper.
      UseExceptionHandling = false;
    }

    // You must implement CommandUUID in every plug-in command because it
    // is a pure virtual function on IRhinoCommand.  The value returned by
    // CommandUUID() is the UUID used to identify the command.
    public override System.Guid CommandUUID()
    {
      // {C2326D18-3954-4779-B703-E26BF5CCA269}
      return new Guid(0xC2326D18, 0x3954, 0x4779, 0xB7, 0x03, 0xE2, 0x6B, 0xF5, 0xCC, 0xA2, 0x69);
    }

    // You must implement EnglishCommandName() in every plug-in command because
    // it is a pure virtual function on IRhinoCommand.  If there are non-English
    // versions of Rhino, then additional implementation work is required to
    // localize the command name.  You can see examples of this in the SDK, but
    // the extra implementation work is not minor.
    public override string EnglishCommandName()
    {
      return "TestCrashExportXAML";
    }

    // Rhino calls RunCommand to run a command.  You must implement
    // RunCommand() in every plug-in command because it is a pure
    // virtual function on IRhinoCommand.
    public override RMA.Rhino.IRhinoCommand.result RunCommand( RMA.Rhino.IRhinoCommandContext context )
    {
      On3dPoint p = new On3dPoint(0,0,0);
      OnCircle cir = new OnCircle(p,5);
      OnCylinder cyl = new OnCylinder(cir,10);

      RMA.Rhino.MRhinoMeshDensity mrd = new RMA.Rhino.MRhinoMeshDensity();
      // Five faces around and five rows up gives a deliberately coarse mesh; the crash being
      // reproduced depends on this density.
      mrd.m_around = 5;
      mrd.m_vertical = 5;

      // The returned mesh is discarded because only the meshing call itself is under test.
      RMA.Rhino.RhUtil.RhinoMeshCylinder(cyl, mrd);
      return RMA.Rhino.IRhinoCommand.result.success;
    }
  }
}
