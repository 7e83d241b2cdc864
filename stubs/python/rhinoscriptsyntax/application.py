# Stand-in of the host's rhinoscriptsyntax application functions: Command runs a macro at the host's command line.
import Rhino

def Command(commandString, echo=True):
    """Runs a command as if typed at the command line. Returns True if it succeeded."""
    return Rhino.RhinoApp.RunScript(commandString, echo)
