# Stand-in of the host's rhinoscriptsyntax utility functions: Prompt writes to the host's command line.
import Rhino

def Prompt(message=None):
    """Writes a message to the command line."""
    Rhino.RhinoApp.Write((message or "") + "\n")
